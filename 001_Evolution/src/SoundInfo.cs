/*
 * Pairs a sound type with a clip and lists the moments a sound can trigger on.
 */
using UnityEngine;

namespace Evolution
{
    [System.Serializable]
    public struct SoundInfo
    {
        public SoundType Type;
        public AudioClip Clip;
    }

    /// <summary>
    /// Unity stores serialized enums by number, so inserting a member renumbers the later ones.
    /// </summary>
    public enum SoundType
    {
        ButtonClick_01,
        ButtonClick_02,
        ButtonClick_03,
        ButtonSwoosh_01,
        ButtonSwoosh_02,
        Transition_01,
        Transition_02,
        Transition_03,
        Woncue,
        Lostcue,
        Notification,
        SelectPiece,
        MovePiece,
        Push
    }

    public enum TriggerSoundOn
    {
        OnAwake,
        OnStart,
        OnClick,
        OnDown,
        OnRelease,
        OnEnable,
        OnDisable,
        OnDestroy,
        Custom,
        /// <summary>
        /// These aliases reuse values: OnPress is 3, Awake 0, Start 1.
        /// </summary>
        OnPress = OnDown,
        Awake = OnAwake,
        Start = OnStart
    }
}
