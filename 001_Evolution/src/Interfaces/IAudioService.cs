/*
 * Plays music and effect clips under separate volumes plus a master volume. It returns the
 * AudioSource that plays the clip.
 */
using UnityEngine;

namespace Evolution.Interfaces
{
    public interface IAudioService
    {
        float MasterVolume { get; set; }
        float MusicVolume { get; set; }
        float EffectsVolume { get; set; }

        AudioSource PlayMusic(AudioClip clip, float volume, bool loop, float pitch = 0f);
        AudioSource PlayEffect(AudioClip clip, float volume, float pitch = 0f);
    }
}
