/*
 * Keeps four on/off player settings (sound effects, music, preview and colour-blind mode) for data
 * binding, and saves each one as "True" or "False" text in the local key-value store under one
 * group key. Every setter returns early when the value is unchanged. Otherwise it stores the new
 * value, pushes a full or muted volume to the audio service for the two sound settings, and
 * notifies bound listeners. Start fetches the store and then loads the saved values through the
 * same setters. The setters write through _settings, so they need Start to have run first.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using Evolution;
using Evolution.Common;
using Evolution.Interfaces;
using Foundation.Databinding;
using UnityEngine;

public class OptionsViewModel : ObservableBehaviour
{
    /// <summary>
    /// The group key and member-name constants are shared with other classes; PieceViewController
    /// reads the colour-blind value and listens for changes under these same keys.
    /// </summary>
    public const string SettingsGroupKey = "SETTINGS";
    public const string UsePreviewMemberName = "UsePreview";
    public const string UseColorBlindModeMemberName = "UseColorBlindMode";
    public const string SoundEffectsMemberName = "SoundEffects";
    public const string MusicMemberName = "Music";

    private ILocalKeyValueStore _settings;

    public bool SoundEffects
    {
        get { return _soundeffects; }
        set
        {
            if (_soundeffects == value)
            {
                return;
            }

            _soundeffects = value;

            _settings.SetValue(SettingsGroupKey, SoundEffectsMemberName, value.ToString());
            // A boolean maps straight to a volume: true gives full volume (1) and false mutes it
            // (0).
            ServiceLocator.Instance.GetService<IAudioService>().EffectsVolume = value ? 1 : 0;
            NotifyProperty(SoundEffectsMemberName, value);
        }
    }

    public bool Music
    {
        get { return _music; }
        set
        {
            if (_music == value)
            {
                return;
            }

            _music = value;
            _settings.SetValue(SettingsGroupKey, MusicMemberName, value.ToString());
            ServiceLocator.Instance.GetService<IAudioService>().MusicVolume = value ? 1 : 0;
            NotifyProperty(MusicMemberName, value);
        }
    }

    public bool UsePreview
    {
        get { return _usePreview; }
        set
        {
            if (_usePreview == value)
            {
                return;
            }

            _usePreview = value;
            _settings.SetValue(SettingsGroupKey, UsePreviewMemberName, value.ToString());
            NotifyProperty(UsePreviewMemberName, value);
        }
    }

    public bool UseColorBlindMode
    {
        get { return _useColorBlindMode; }
        set
        {
            if (_useColorBlindMode == value)
            {
                return;
            }

            _useColorBlindMode = value;
            _settings.SetValue(SettingsGroupKey, UseColorBlindModeMemberName, value.ToString());
            NotifyProperty(UseColorBlindModeMemberName, value);
        }
    }

    [SerializeField]
    private bool _useColorBlindMode;

    [SerializeField]
    private bool _usePreview;

    [SerializeField]
    private bool _music;

    [SerializeField]
    private bool _soundeffects;

    private void Start()
    {
        _settings = ServiceLocator.Instance.GetService<ILocalKeyValueStore>();

        var usePreview = _settings.GetValue(SettingsGroupKey, UsePreviewMemberName);
        var colorBlindMode = _settings.GetValue(SettingsGroupKey, UseColorBlindModeMemberName);
        var music = _settings.GetValue(SettingsGroupKey, MusicMemberName);
        var soundEffect = _settings.GetValue(SettingsGroupKey, SoundEffectsMemberName);

        // Only the exact text "True" loads as true, which is what bool.ToString writes. A missing
        // value, "False" or a lowercase "true" all load as false. When the serialized field
        // already equals the loaded value, the setter returns early, so nothing is saved, pushed
        // or notified for it.
        UsePreview = !string.IsNullOrEmpty(usePreview) && usePreview == bool.TrueString;
        UseColorBlindMode = !string.IsNullOrEmpty(colorBlindMode) && colorBlindMode == bool.TrueString;
        Music = !string.IsNullOrEmpty(music) && music == bool.TrueString;
        SoundEffects = !string.IsNullOrEmpty(soundEffect) && soundEffect == bool.TrueString;
    }
}
