/*
 * Plays sound effects and music and keeps three volume levels in PlayerPrefs. Effects and
 * non-looping music play as one-shots on an AudioSource found or added on the object that holds
 * the main camera's AudioListener. Looping music goes to the injected music player. The volume
 * setters push master × effects to that source and master × music to the music player's source.
 */
using Evolution.Common;
using Evolution.Interfaces;
using UnityEngine;

namespace Evolution.Implementations
{
    public class AudioService : IAudioService
    {

        private AudioListener _audioListener;
        private AudioSource _audioSource;
        private IMusicPlayer _musicPlayer;

        public AudioService(IMusicPlayer musicPlayer)
        {
            _musicPlayer = musicPlayer;
        }

        public float MasterVolume
        {
            get
            {
                return PlayerPrefs.GetFloat("MasterVolume", 1);
            }
            set
            {
                // The unclamped value is applied, but the stored value is clamped to 0–1; with
                // effects at 0.8, a master of 0.5 sets the effects source to 0.4.
                AudioSource.volume = value * EffectsVolume;
                _musicPlayer.AudioSource.volume = value * MusicVolume;

                PlayerPrefs.SetFloat("MasterVolume", Mathf.Clamp01(value));
            }
        }
        public float MusicVolume
        {
            get
            {
                return PlayerPrefs.GetFloat("MusicVolume", 1);
            }
            set
            {
                _musicPlayer.AudioSource.volume = value * MasterVolume;

                PlayerPrefs.SetFloat("MusicVolume", Mathf.Clamp01(value));
            }
        }

        public float EffectsVolume
        {
            get
            {
                return PlayerPrefs.GetFloat("EffectsVolume", 1);
            }
            set
            {
                AudioSource.volume = MasterVolume * value;

                PlayerPrefs.SetFloat("EffectsVolume", Mathf.Clamp01(value));
            }
        }

        /// <summary>
        /// Looked up on the main camera at first use and then cached.
        /// </summary>
        private AudioListener AudioListener
        {
            get
            {
                return _audioListener ?? (_audioListener = Camera.main.GetComponent<AudioListener>());
            }
        }

        private AudioSource AudioSource
        {
            get
            {
                if (_audioSource != null)
                    return _audioSource;

                // If the listener's object has no AudioSource, one is added there and cached.
                if (!AudioListener.gameObject.TryGetComponent(ref _audioSource))
                {
                    _audioSource = AudioListener.gameObject.AddComponent<AudioSource>();
                }

                return _audioSource;
            }
        }

        /// <summary>
        /// Without a loop flag the clip goes to the shared effects source as a one-shot, scaled by
        /// MusicVolume only: 0.5 at music 0.6 gives 0.3, which PlayOneShot multiplies by the
        /// source's master × effects volume.
        /// </summary>
        public AudioSource PlayMusic(AudioClip clip, float volume, float pitch = 1f)
        {
            volume *= MusicVolume;
            return Play(clip, volume, pitch);
        }

        public AudioSource PlayMusic(AudioClip clip, float volume, bool loop, float pitch = 1f)
        {
            volume *= MusicVolume;
            // The music player sets its source volume to this product directly, replacing any
            // master × music value set earlier.
            return _musicPlayer.Play(clip, volume, loop, pitch);
        }

        public AudioSource PlayEffect(AudioClip clip, float volume, float pitch = 1f)
        {
            Debug.Log("Playing Effect:" + clip.name);
            return Play(clip, volume, pitch);
        }

        private AudioSource Play(AudioClip clip, float volume, float pitch = 1f)
        {
            // Pitch belongs to the shared source, so it stays in effect for later one-shots.
            AudioSource.pitch = pitch;
            AudioSource.PlayOneShot(clip, volume);
            return AudioSource;
        }
    }
}
