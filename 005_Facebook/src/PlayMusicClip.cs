/*
 * Plays a music clip through the shared audio service when the chosen trigger fires, either a
 * lifecycle callback or a pointer down, up or click on this object. Awake fetches the service and
 * subscribes to screen changes. Each play stores the returned AudioSource, which Pause, Resume and
 * Stop then act on. A change to a screen outside PlayInScreens stops the clip, and OnDestroy
 * removes the screen subscription.
 */
using Evolution;
using Evolution.Common;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayMusicClip : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    private Evolution.Interfaces.IAudioService _audioService;
    private AudioSource _audioSource;

    public AudioClip Clip;
    public bool Loop;
    [EnumFlag("Continue Playing In")]
    public UIScreen PlayInScreens;

    public TriggerSoundOn Trigger;
    [Range(0f, 1f)]
    public float Pitch = 1f;
    [Range(0f, 1f)]
    public float Volume = 1f;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Each pointer handler plays only for its own Trigger value, so at most one of the three
        // reacts.
        if (Trigger != TriggerSoundOn.OnClick)
        {
            return;
        }

        Play();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Trigger != TriggerSoundOn.OnPress)
        {
            return;
        }

        Play();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (Trigger != TriggerSoundOn.OnRelease)
        {
            return;
        }

        Play();
    }

    void Awake()
    {
        _audioService = ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<Evolution.Interfaces.IAudioService>();

        if (_audioService == null)
        {
            Debug.LogError("Unable to get audio service. Was it initialized correctly?");
            // Nothing can play without the service, so the component removes itself, and the
            // return also skips the screen subscription.
            Destroy(this);
            return;
        }

        ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IScreenManager>().Current.PropertyChanged += OnScreenChanged;
        if (Trigger != TriggerSoundOn.Awake)
        {
            return;
        }

        Play();
    }

    void OnScreenChanged(UIScreen newScreen)
    {
        // Stops the clip when EnumX.HasFlag reports that the new screen is not among
        // PlayInScreens, but only if a source exists and is still playing.
        if (!EnumX.HasFlag(PlayInScreens, newScreen) && _audioSource != null && _audioSource.isPlaying)
        {
            Stop();
        }
    }

    void Start()
    {
        if (Trigger != TriggerSoundOn.Start)
        {
            return;
        }

        Play();
    }

    void OnEnable()
    {
        if (Trigger != TriggerSoundOn.OnEnable)
        {
            return;
        }

        Play();
    }

    void OnDisable()
    {
        if (Trigger != TriggerSoundOn.OnDisable)
        {
            return;
        }

        Play();
    }

    public void Play()
    {
        // Preloader calls Play before this component's Awake has run.
        if (_audioService == null) _audioService = ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<Evolution.Interfaces.IAudioService>();
        // Each call replaces the stored source, so Pause, Resume and Stop then affect only the
        // newest clip.
        _audioSource = _audioService.PlayMusic(Clip, Volume, Loop, Pitch);
    }

    public void Resume()
    {
        if (_audioSource != null)
        {
            _audioSource.UnPause();
        }
    }

    public void Stop()
    {
        if (_audioSource != null)
        {
            _audioSource.Stop();
        }
    }

    public void Pause()
    {
        if (_audioSource != null)
        {
            _audioSource.Pause();
        }
    }

    private void OnDestroy()
    {
        // There is nothing to unsubscribe from when no screen manager is registered.
        if (ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IScreenManager>() == null)
        {
            return;
        }

        ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IScreenManager>().Current.PropertyChanged -= OnScreenChanged;
    }
}
