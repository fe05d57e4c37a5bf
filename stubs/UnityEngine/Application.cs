// Stand-in for the Unity engine (UnityEngine): Debug, Application, PlayerPrefs, Screen and their enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Writes to standard output instead of Unity's log, and all four methods differ only by
        /// their prefix.
        /// </summary>
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage
    {
        Chinese, Dutch, English, French, German, Italian, Japanese, Polish, Russian, Spanish, Turkish
    }

    public static class Application
    {
        // What the code asked of the platform (read by the host).
        public static bool QuitRequested { get; private set; }

        // Writable folder; env UNITY_PERSISTENT_DATA_PATH overrides the default under local app data (or temp).
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                    path = Path.Combine(root, "UnityStandIn", AppDomain.CurrentDomain.FriendlyName);
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get { return ReadEnum("UNITY_SYSTEM_LANGUAGE", SystemLanguage.English); }
        }

        public static RuntimePlatform platform
        {
            get { return ReadEnum("UNITY_PLATFORM", RuntimePlatform.LinuxPlayer); }
        }

        private static T ReadEnum<T>(string variable, T fallback) where T : struct
        {
            string value = Environment.GetEnvironmentVariable(variable);
            return !string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out T parsed) ? parsed : fallback;
        }

        /// <summary>
        /// Does nothing here, whereas Unity hands the URL to the platform's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { }
        /// <summary>
        /// Only records the request for the host to read; Unity's Application.Quit shuts the player
        /// down.
        /// </summary>
        public static void Quit() { QuitRequested = true; }

        internal static void Reset()
        {
            QuitRequested = false;
        }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json, written on every change and on Save.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _file;

        private static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values != null && file == _file) return _values;
                _file = file;
                _values = new Dictionary<string, object>();
                if (File.Exists(file))
                {
                    foreach (var entry in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)))
                    {
                        string type = entry.Value[0], text = entry.Value[1];
                        _values[entry.Key] = type == "i" ? int.Parse(text, CultureInfo.InvariantCulture)
                            : type == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
                    }
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Every set writes the file at once, while Unity keeps changes in memory until Save or
            // quit.
            Save();
        }

        private static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            var json = new Dictionary<string, string[]>();
            foreach (var kv in Values)
                json[kv.Key] = new[] { kv.Value is int ? "i" : kv.Value is float ? "f" : "s", Convert.ToString(kv.Value, CultureInfo.InvariantCulture) };
            File.WriteAllText(_file, JsonSerializer.Serialize(json));
        }

        internal static void ResetCache()
        {
            _values = null;
            _file = null;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here, whereas Unity reports the real screen size.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
