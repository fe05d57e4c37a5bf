/*
 * Fills a UI Text using string.Format with Format and Parameters, where each parameter is literal
 * text or a localization key. It rebuilds the text whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evolution
{
    [RequireComponent(typeof (Text))]
    public class LocalizeStringBuilder : MonoBehaviour
    {
        private ILocalization _localization;
        private Text _text;

        public Text Text
        {
            get { return _text ?? (_text = GetComponent<Text>()); }
        }

        public string Format;
        public LocalizeStringFormatter[] Parameters;

        private void Awake()
        {
            _localization = Singleton<ServiceContainer>.Instance.GetService<ILocalization>();
            _localization.LanguageChanged += OnLanguageChanged;
            Localize();
        }

        private void OnLanguageChanged()
        {
            Localize();
        }

        private void Localize()
        {
            // Example: with Format "{0}: {1}", a key parameter "score" found as "Score" and a
            // literal "10", the text shows "Score: 10". A placeholder beyond the number of
            // Parameters throws FormatException.
            Text.text = string.Format(Format, GetStrings());
        }

        private object[] GetStrings()
        {
            var result = new object[Parameters.Length];
            for (int i = 0; i < Parameters.Length; i++)
            {
                result[i] = Parameters[i].GetText();
            }

            return result;
        }

        private void OnDestroy()
        {
            // Unsubscribing keeps the localization service from calling into a destroyed
            // component.
            _localization.LanguageChanged -= OnLanguageChanged;
        }
    }

    [System.Serializable]
    public class LocalizeStringFormatter
    {
        public bool TreatAsKey;
        public string Text;

        public string GetText()
        {
            // Looks the service up on each call instead of caching it.
            return TreatAsKey ? Singleton<ServiceContainer>.Instance.GetService<ILocalization>().GetText(Text) : Text;
        }
    }
}
