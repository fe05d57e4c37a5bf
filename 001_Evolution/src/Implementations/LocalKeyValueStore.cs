/*
 * Persists string values under a group and a key in one file below Application.persistentDataPath,
 * using the injected serializer. The constructor reads the whole two-level map once. Every
 * SetValue that adds or changes a value raises ValueChanged and then rewrites the whole file.
 * Reads are served from memory only, so later edits to the file by other code are not seen by this
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Evolution.Interfaces;
using UnityEngine;
using Task = Evolution.Common.Task;

namespace Evolution.Implementations
{
    public class LocalKeyValueStore : ILocalKeyValueStore
    {
        private readonly string _path;
        private readonly ISerializer _serializer;
        /// <summary>
        /// Maps group name to key to value; Load replaces this map as a whole.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _values = new Dictionary<string, Dictionary<string, string>>();
        private Action<string, string, string> _valueChanged;
        public LocalKeyValueStore(string path, ISerializer serializer)
        {
            _path = path;
            _serializer = serializer;
            Load();
        }
        /// <summary>
        /// Null when either the group or the key is missing, which cannot be told apart from a
        /// stored null.
        /// </summary>
        public string GetValue(string group, string key)
        {
            if (_values.TryGetValue(group, out Dictionary<string, string> groupValues))
            {
                if (groupValues.TryGetValue(key, out string value))
                    return value;
            }
            return null;
        }

        public bool TryGetValue(string group, string key, out string value)
        {
            value = null;
            if (!_values.TryGetValue(group, out Dictionary<string, string> groupValues))
                return false;

            return groupValues.TryGetValue(key, out value);
        }

        public void SetValue(string group, string key, string value, bool overrideValue = true)
        {
            if (!_values.ContainsKey(group))
            {
                _values.Add(group, new Dictionary<string, string>());
                _values[group].Add(key, value);
            }
            else
            {
                if (!_values[group].ContainsKey(key))
                {
                    _values[group].Add(key, value);
                }
                else
                {
                    // With overrideValue false an existing key is left alone, and then no event is
                    // raised and nothing is saved.
                    if (!overrideValue)
                        return;

                    _values[group][key] = value;
                }
            }
            // Every add or overwrite raises ValueChanged and rewrites the file, even when the new
            // value equals the old one.
            OnValueChanged(group, key, value);
            Save();
        }

        public Dictionary<string, string> GetGroupValues(string group)
        {
            // Returns the live inner dictionary, or null for an unknown group; changes made
            // through it are written only by the next Save.
            _values.TryGetValue(group, out Dictionary<string, string> groupValues);
            return groupValues;
        }

        public bool TryGetGroupValues(string group, out Dictionary<string, string> groupValues)
        {
            return _values.TryGetValue(group, out groupValues);
        }

        public event Action<string, string, string> ValueChanged
        {
            add { _valueChanged += value; }
            remove { _valueChanged -= value; }
        }

        private void OnValueChanged(string group, string key, string value)
        {
            if (_valueChanged != null)
                _valueChanged.Invoke(group, key, value);
        }

        private void Save()
        {
            // Save has no try block, so a write error reaches the SetValue caller after listeners
            // have already been told.
            var content = _serializer.Serialize(_values, false);

            var path = Path.Combine(Application.persistentDataPath, _path);
            if (File.Exists(path))
                File.Delete(path);
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                var data = Encoding.UTF8.GetBytes(content);
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
        }

        private void Load()
        {
            var path = Path.Combine(Application.persistentDataPath, _path);
            // Without a file the store starts empty; a file that fails to read is logged and the
            // empty map is kept.
            if (!File.Exists(path))
                return;
            try
            {
                using (var reader = new StreamReader(path))
                {
                    var data = reader.ReadToEnd();
                    _values = _serializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(data);
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                Debug.LogError("Failed to load file!");
            }
        }

        public override string ToString()
        {
            // Returns on the first pair found, so only one entry, in dictionary order, is
            // described.
            foreach (var group in _values)
            {
                foreach (var keyValuePair in group.Value)
                {
                    return $"Group: {group.Key} : Key - {keyValuePair.Key} : {keyValuePair.Value}";
                }
            }
            return "No values found!";
        }
    }
}
