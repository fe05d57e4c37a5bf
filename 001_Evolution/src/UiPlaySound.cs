/*
 * Plays a clip through the IAudioService at the moment StartTrigger selects, either a lifecycle
 * callback or a pointer event. The clip comes from the inspector or, when that is left empty, from
 * SoundLibrary by Sound. The AudioSource from the latest Play is kept so Stop, Pause and Resume
 * act on it.
 */
using Evolution.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using Evolution.EVODebug;
namespace Evolution
{
    public class UiPlaySound : MonoBehaviour, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler
    {
        public AudioClip AudioClip;
        public SoundType Sound;

        /// <summary>
        /// Volume and Pitch go unchanged to PlayEffect; the Range attributes only limit inspector
        /// input.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float Volume = 1.0f;
         [Range(0.0f, 2.0f)]
        public float Pitch = 1.0f;
        public TriggerSoundOn StartTrigger = TriggerSoundOn.OnClick;
        private IAudioService _audioService;
        private AudioSource _audio;
        /// <summary>
        /// The library lookup runs before the service check. So whenever AudioClip is empty,
        /// SoundLibrary.Instance must exist and list Sound, or First throws.
        /// </summary>
        private void Awake()
        {
            if (AudioClip == null)
            {
                AudioClip = SoundLibrary.Instance.GetSound(Sound);
            }
            _audioService = ServiceContainer.Instance.GetService<IAudioService>();
            if (_audioService == null)
            {
                Debug.LogError("Could not find audio service! Removing component!");
                // Destroy(this) removes only this component, not its GameObject.
                Destroy(this);
            }
            else
            {
                if (StartTrigger == TriggerSoundOn.OnAwake)
                {
                    Play();
                }
            }
        }

        private void Start()
        {
            if (StartTrigger == TriggerSoundOn.OnStart)
            {
                Play();
            }
        }

        /// <summary>
        /// Unity calls OnEnable right after Awake on first activation, so an OnEnable trigger also
        /// plays when the object starts active.
        /// </summary>
        private void OnEnable()
        {
            if (StartTrigger == TriggerSoundOn.OnEnable)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            if (StartTrigger == TriggerSoundOn.OnDisable)
            {
                Play();
            }
        }

        public void Play()
        {
            // Without an audio service Awake removes the component, but only at the end of the frame.
            if (_audioService == null)
                return;
            // Each Play replaces _audio, so Stop, Pause and Resume reach only the newest source.
            _audio = _audioService.PlayEffect(AudioClip, Volume, Pitch);
        }

        /// <summary>
        /// Stop, Pause and Resume do nothing until a Play has stored a source.
        /// </summary>
        public void Stop()
        {
            if (_audio != null)
            {
                _audio.Stop();
            }
        }
        public void Pause()
        {
            if (_audio != null)
            {
                _audio.Pause();
            }
        }
        public void Resume()
        {
            if (_audio != null)
            {
                _audio.UnPause();
            }
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (StartTrigger == TriggerSoundOn.OnClick)
            {
                Play();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (StartTrigger == TriggerSoundOn.OnRelease)
            {
                Play();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (StartTrigger == TriggerSoundOn.OnDown)
            {
                Play();
            }
        }

        /// <summary>
        /// If Awake destroyed this component for lack of a service, Play returns at its null check.
        /// </summary>
        private void OnDestroy()
        {
            if (StartTrigger == TriggerSoundOn.OnDestroy)
            {
                Play();
            }
        }
    }
}
