/*
 * Owns one AudioSource on a GameObject that survives scene loads and plays one clip at a time
 * through it.
 */
using System;
using Evolution.Interfaces;
using UnityEngine;

namespace Evolution.Implementations
{
    public class MusicPlayer : IMusicPlayer
    {

        private GameObject _instance ;
        public AudioSource AudioSource { get; private set; }
        public MusicPlayer()
        {
            // Each instance creates its own persistent object.
            _instance = new GameObject("MusicPlayer");
            UnityEngine.Object.DontDestroyOnLoad(_instance);
            AudioSource = _instance.AddComponent<AudioSource>();
        }

        public AudioSource Play(AudioClip clip, float volume, bool loop = false, float pitch = 1f)
        {
            // Each Play overwrites loop, pitch, volume and clip, and restarts playback with the
            // new clip.
            AudioSource.loop = loop;
            AudioSource.pitch = pitch;
            AudioSource.volume = volume;
            AudioSource.clip = clip;
            AudioSource.Play();
            return AudioSource;
        }
    }
}
