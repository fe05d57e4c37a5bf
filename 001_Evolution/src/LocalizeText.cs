/*
 * Shows the localized value of Key in a sibling Text, optionally upper-cased, and sets it in
 * Awake, in OnEnable and on each LanguageChanged. If an exception occurs in Awake or OnEnable, Key
 * itself is shown; after a language change, the failure is only logged.
 */
using System;
using Evolution.EVODebug;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution
{
    public class LocalizeText : MonoBehaviour
    {
        private ILocalization _localization;
        public string Key;
        public bool ToUpper = false;
        private Text _textComponent;

        public virtual void Awake()
        {
            try
            {
                _textComponent = GetComponent<Text>();
                _localization = Singleton<ServiceContainer>.Instance.GetService<ILocalization>();
                _localization.LanguageChanged += OnLanguageChanged;
                _textComponent.text = ToUpper ? _localization.GetText(Key).ToUpper() : _localization.GetText(Key);
            }

            catch (Exception)
            {
                IHDebug.Logger.Warn("Couldn't find text: " + Key + " setting Key as Text");
                _textComponent.text = Key;
            }
        }

        /// <summary>
        /// On first activation Unity runs this right after Awake, so the text is set twice. It
        /// relies on the _localization reference that Awake stored.
        /// </summary>
        void OnEnable()
        {
            try
            {
                _textComponent = GetComponent<Text>();
                _textComponent.text = ToUpper ? _localization.GetText(Key).ToUpper() : _localization.GetText(Key);
            }
            catch (Exception)
            {
                IHDebug.Logger.Warn("Couldn't find text: " + Key + " setting Key as Text");
                _textComponent.text = Key;
            }
        }

        public void OnLanguageChanged()
        {

            try
            {
                _textComponent.text = ToUpper ? _localization.GetText(Key).ToUpper() : _localization.GetText(Key);
            }
            catch (Exception)
            {
                IHDebug.Logger.Warn(string.Format("Couldnt find key: {0} for Language: {1}", Key, _localization.Language));
            }


        }

        void OnDestroy()
        {
            // Null when Awake failed before the service was assigned. Removing a handler that was
            // never added is harmless.
            if (_localization != null)
            {
                _localization.LanguageChanged -= OnLanguageChanged;
            }
        }
    }


}
