/*
 * Plays a music clip and exposes the AudioSource used; pitch defaults to 1.
 */
using UnityEngine;

namespace Evolution.Interfaces
{
    public interface IMusicPlayer
    {
        AudioSource AudioSource { get; }
        AudioSource Play(AudioClip clip, float volume, bool loop = false, float pitch = 1f);
    }
}
