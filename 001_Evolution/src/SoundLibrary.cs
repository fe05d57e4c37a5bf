/*
 * Maps SoundType values to clips listed in the inspector; GetSound returns the first match and
 * throws when none matches.
 */
using System.Linq;
using Evolution.EVODebug;
using UnityEngine;
using System.Collections.Generic;

namespace Evolution
{
    public class SoundLibrary : MonoSingleton<SoundLibrary>
    {
        public List<SoundInfo> Sounds;

        public AudioClip GetSound(SoundType sound)
        {
            return Sounds.First(x => x.Type == sound).Clip;
        }
    }
}
