using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using Evolution;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Integration of localization for languages, saves selection as playerpref something.
/// </summary>
public class LanguageSelectionViewController : MonoBehaviour {

    /// <summary>
    /// Set in prefab
    /// </summary>
    public Dropdown Dropdown;

    /// <summary>
    /// Service Locator.
    /// </summary>
    private ILocalization _localization;

    /// <summary>
    /// Cache language keys.
    /// </summary>
    private string[] _languageKeys;

    /// <summary>
    /// Initialize localization, subsribe to event, get keys from dropdown options, set value from current language and localize labels.
    /// </summary>
    private void Awake() {
        _localization = ServiceLocator.Instance.GetService<ILocalization>();
        _localization.LanguageChanged += LocalizeOptions;
        
        // The array is sized from the options present at Awake. LocalizeOptions walks only these
        // keys, so options added later are never translated.
        _languageKeys = new string[Dropdown.options.Count];
        // This must run before LocalizeOptions replaces the option texts, because the original
        // texts are the localization keys.
        GetLanguageKeys();
        // Languages other than German, English or French select index 1.
        Dropdown.value = GetIndexFromSystemLanguage(_localization.Language);
        
        LocalizeOptions();
    }

    /// <summary>
    /// For each option, read and cache the text. That text will be used as key for localization.
    /// </summary>
    private void GetLanguageKeys() {
        for (var i = 0; i < Dropdown.options.Count; i++) {
            _languageKeys[i] = Dropdown.options[i].text;
        }
    }

    /// <summary>
    /// For the current selection, get corresponding key and apply translation.
    /// </summary>
    private void LocalizeOptions() {
        // Dropdown.value must stay within the cached key array, or this throws
        // IndexOutOfRangeException.
        Dropdown.captionText.text = _localization.GetText(_languageKeys[Dropdown.value]);
        for (var i = 0; i < _languageKeys.Length; i++) {
            Dropdown.options[i].text = _localization.GetText(_languageKeys[i]);
        }
    }

    /// <summary>
    /// Load the language for the selected index and save it as playerpref.
    /// </summary>
    /// <param name="index">Selected dropdown index.</param>
    public void OnSelectionChanged(int index) {
        // The index order (0 German, 1 English, 2 French) must match the dropdown options and
        // GetIndexFromSystemLanguage. Any other index loads German.
        var language = SystemLanguage.German;
        switch (index) {
            case 0: language = SystemLanguage.German;
                break;
            case 1: language = SystemLanguage.English;
                break;
            case 2: language = SystemLanguage.French;
                break;
        }
        //don't want to mess with costumized locaization service that much
        _localization.LoadLanguage(language);
        // Stored as the enum name, e.g. "French".
        PlayerPrefs.SetString("Language", language.ToString());
    }

    /// <summary>
    /// Get index from language. A bit hacky but it works.
    /// </summary>
    /// <param name="language">Current system language.</param>
    /// <returns>Index.</returns>
    public int GetIndexFromSystemLanguage(SystemLanguage language) {
        switch (language) {
            case SystemLanguage.German:
                return 0;
            case SystemLanguage.English:
                return 1;
            case SystemLanguage.French:
                return 2;
            default:
                // Any other language shows the English entry, though the loaded language itself is
                // not changed here.
                return 1;
        }
    }

    /// <summary>
    /// Unsubscribe.
    /// </summary>
    private void OnDestroy() {
        _localization.LanguageChanged -= LocalizeOptions;
    }
}
