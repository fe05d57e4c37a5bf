/*
 * Local string storage organised as groups of keys, read per key or per whole group, with Try
 * variants and a ValueChanged event.
 */
using System.Collections.Generic;
using System;

namespace Evolution.Interfaces
{
    public interface ILocalKeyValueStore
    {
        string GetValue(string group, string key);
        bool TryGetValue(string group, string key, out string value);
        /// <summary>
        /// overrideValue defaults to true here, while IKeyValueService.SetValue defaults Override
        /// to false.
        /// </summary>
        void SetValue(string group, string key, string value, bool overrideValue = true);

        Dictionary<string, string> GetGroupValues(string group);
        bool TryGetGroupValues(string group, out Dictionary<string, string> groupValues);

        event Action<string, string, string> ValueChanged;
    }
}
