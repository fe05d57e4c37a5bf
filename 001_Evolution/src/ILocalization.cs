/*
 * Looks up localized text by key or key prefix, with a switchable language and an event for
 * language changes.
 */
using UnityEngine;
using System;

namespace Evolution
{
    public interface ILocalization
    {
        event Action LanguageChanged;

        SystemLanguage Language { get; set; }
        string GetText(string key);
        string[] GetKeys(string prefix);
        void LoadLanguage(SystemLanguage language);
    }
}
