/*
 * Mirrors remote key-value groups into Unity PlayerPrefs. Reads come from local PlayerPrefs,
 * writes go both locally and to the injected key-value service, and GetAll pulls a whole group
 * down into PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.Webservice.Interfaces;
using UnityEngine;

namespace Evolution.Implementations
{
    public class SFPlayerPrefs : IPlayerPrefs
    {

        private readonly IKeyValueService _keyValueService;

        public SFPlayerPrefs(IKeyValueService keyValueService)
        {
            _keyValueService = keyValueService;
        }


        public void GetAll(string group, Action callback)
        {
            // Keys are copied into PlayerPrefs without their group, so the same key in two groups
            // shares one local entry.
            _keyValueService.GetGroupValues(group, dictionary => OnPlayerPrefsReceived(dictionary, callback));
        }

        public void Set(string group, string key, string value)
        {
            // The local copy is saved before the remote write is sent, and no completion callback
            // is passed.
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
            _keyValueService.SetValue(key, value, group, true, null);
        }

        /// <summary>
        /// The callback runs after the received values are written, so it sees them.
        /// </summary>
        private void OnPlayerPrefsReceived(Dictionary<string, string> dictionary, Action callback)
        {
            if (dictionary != null)
            {
                foreach (KeyValuePair<string, string> keyValuePair in dictionary)
                {
                    PlayerPrefs.SetString(keyValuePair.Key, keyValuePair.Value);
                }
                PlayerPrefs.Save();
            }

            if (callback != null)
                callback();
        }

        public string Get(string key, string defaultValue = "")
        {
            // Reads local PlayerPrefs only; GetAll must run first to see remote values.
            return PlayerPrefs.GetString(key, defaultValue);
        }


    }
}
