using Evolution.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.Components
{
    /// <summary>
    /// Stores each option's original text as a localisation key and rewrites the labels whenever
    /// the language changes.
    /// </summary>
    [RequireComponent(typeof(Dropdown))]
    public class LocalizeDropdownItems : MonoBehaviour
    {
        private ILocalization _localization;
        private Dropdown _dropdown;
        private string[] _keys;

        private void Awake() 
        {
            _localization = ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>();
            _localization.LanguageChanged += OnLanguageChanged;

            _dropdown = GetComponent<Dropdown>();
            // The keys are read here; options added after Awake get theirs in Localize.
            _keys = new string[_dropdown.options.Count];
            GetKeys(0);
            Localize();
        }

        private void GetKeys(int first)
        {
            var options = _dropdown.options;
            for (var i = first; i < options.Count; i++)
            {
                _keys[i] = options[i].text;
            }
        }

        private void OnLanguageChanged()
        {
            Localize();
        }

        private void Localize()
        {
            var options = _dropdown.options;
            if (_keys.Length < options.Count)
            {
                var known = _keys.Length;
                System.Array.Resize(ref _keys, options.Count);
                GetKeys(known);
            }
            for (var i = 0; i < options.Count; i++)
            {
                options[i].text = _localization.GetText(_keys[i]);
            }
            // The caption is refreshed separately because changing option text does not update the
            // visible caption; with no option there is none to show.
            if (options.Count > 0)
                _dropdown.captionText.text = _localization.GetText(_keys[_dropdown.value]);
        }

        private void OnDestroy()
        {
            // Unsubscribing stops the localisation service from calling into a destroyed dropdown.
            _localization.LanguageChanged -= OnLanguageChanged;
        }
    }
}
