/*
 * Loads one language's texts from a Resources text file of "key=value" lines and answers key
 * lookups for UI components. LoadLanguage(SystemLanguage) picks the resource path, falls back to
 * English when that asset is missing, and hands the asset bytes to LoadFromStream. LoadFromStream
 * replaces the whole dictionary and then raises LanguageChanged so subscribers can refresh their
 * text. The constructor loads the initial language, so lookups work as soon as the object exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Evolution
{
    public class Localization : ILocalization
    {
        public event Action LanguageChanged
        {
            add { _languageChanged += value; }
            remove { _languageChanged -= value; }
        }

        static Localization _instance;
        private Action _languageChanged;
        /// <summary>
        /// Holds only the most recently loaded language, because each load clears it first.
        /// </summary>
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public Localization(SystemLanguage initialLanguage)
        {
            LoadLanguage(initialLanguage);
        }

        public void LoadFromStream(MemoryStream stream)
        {
            _texts.Clear();

            var reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Splits at the first '=' only, so "a=b=c" gives key "a" and value "b=c". Keys and
                // values are not trimmed, and a line with no '=' (a blank line too) is logged and
                // skipped.
                var pair = line.Split(new[] { "=" }, 2, StringSplitOptions.None);
                if (pair.Length == 2)
                {
                    // The first occurrence of a key wins and later duplicates are logged. "#n" in
                    // a value becomes Environment.NewLine.
                    if (!_texts.ContainsKey(pair[0]))
                        _texts.Add(pair[0], pair[1].Replace("#n", Environment.NewLine));
                    else
                    {
                        Debug.Log("LanguageDict - Line: " + line + "already in the dictionary!");
                    }
                }
                else
                {
                    Debug.Log("LanguageDict - Line: " + line + " is not valid");
                }
            }

            // Raised after every line is read, so handlers that call GetText see the new language.
            if (_languageChanged != null)
                _languageChanged();
            reader.Close();
        }

        /// <summary>
        /// A null or empty key gives an empty string, and a key that is not loaded gives "[key]". A
        /// key loaded with an empty value, such as "title=", gives "(title)".
        /// </summary>
        public string GetText(string key)
        {
            if (string.IsNullOrEmpty(key))
                return "";

            // Try to get the text
            string text;
            _texts.TryGetValue(key, out text);

            // Text not found
            if (text == null)
            {
                text = "[" + key + "]";
            }

            if (string.IsNullOrEmpty(text))
            {
                text = String.Format("({0})", key);
            }

            return text;
        }

        /// <summary>
        /// Returns matching keys in sorted order. The query is lazy, so Count() below and the
        /// foreach each run it once.
        /// </summary>
        public string[] GetKeys(string prefix)
        {
            var keys = _texts.Keys.Where(t => t.StartsWith(prefix) && _texts[t] != null).OrderBy(t => t);
            var keyArray = new string[keys.Count()];
            var counter = 0;
            foreach (string key in keys)
            {
                keyArray[counter] = key;
                counter++;
            }

            return keyArray;
        }

        public void LoadLanguage(MemoryStream stream)
        {
            LoadFromStream(stream);
        }

        /// <summary>
        /// Sets Language to the requested value before loading, and a missing resource resets it to
        /// English. If neither load yields a TextAsset, the method returns with the old texts in
        /// place and no event raised.
        /// </summary>
        public void LoadLanguage(SystemLanguage language)
        {
            string resourcePath;
            string defaultPath = "Languages/en";

            // What language do we want?
            switch (language)
            {
                case SystemLanguage.English:
                    resourcePath = "Languages/en";
                    break;
                case SystemLanguage.Spanish:
                    resourcePath = "Languages/es";
                    break;
                case SystemLanguage.Italian:
                    resourcePath = "Languages/it";
                    break;
                case SystemLanguage.German:
                    resourcePath = "Languages/de";
                    break;
                case SystemLanguage.French:
                    resourcePath = "Languages/fr";
                    break;
                case SystemLanguage.Japanese:
                    resourcePath = "Languages/jp";
                    break;
                case SystemLanguage.Turkish:
                    resourcePath = "Languages/tr";
                    break;
                case SystemLanguage.Russian:
                    resourcePath = "Languages/ru";
                    break;
                case SystemLanguage.Chinese:
                    resourcePath = "Languages/cn";
                    break;
                case SystemLanguage.Dutch:
                    resourcePath = "Languages/nl";
                    break;
                case SystemLanguage.Polish:
                    resourcePath = "Languages/pl";
                    break;
                default:
                    resourcePath = "Languages/en";
                    break;
            }

            Language = language;
            // Find language asset and fallback to default if it doesn't exist
            var asset = Resources.Load(resourcePath);
            if (asset == null)
            {
                Language = SystemLanguage.English;
                asset = Resources.Load(defaultPath);
            }

            // Load the language
            var textAsset = asset as TextAsset;
            if (textAsset == null)
                return;

            // LoadFromStream closes the reader and with it this stream; the using block then
            // disposes it again, which MemoryStream allows.
            using (var memoryStream = new MemoryStream(textAsset.bytes))
            {
                LoadLanguage(memoryStream);
            }
        }
        
        /// <summary>
        /// Static and separate from the loaded texts: only English and German map to their own
        /// codes. Every other language gives "en", so French returns "en".
        /// </summary>
        public static string GetTwoLetterISOLanguageName(SystemLanguage language)
        {
            switch (language)
            {
                case SystemLanguage.English:
                    return "en";
                case SystemLanguage.German:
                    return "de";

            }
            return "en";
        }

        /// <summary>
        /// Changed only by LoadLanguage(SystemLanguage); loading from a stream leaves it as it was.
        /// </summary>
        public SystemLanguage Language { get; set; }
    }
}
