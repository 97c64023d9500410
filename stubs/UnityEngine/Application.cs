// Stand-in for Unity's Application and PlayerPrefs. The data folder (persistentDataPath) is set by the host
// or a test; PlayerPrefs are kept in a JSON file in that folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class Application
    {
        private static string _persistentDataPath;

        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                    _persistentDataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-data");
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set
            {
                // Unity's persistentDataPath is read-only; setting it here also drops the loaded
                // PlayerPrefs, so they are read again from the new folder.
                _persistentDataPath = value;
                PlayerPrefs.Reload();
            }
        }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        /// <summary>
        /// These are fixed here, whereas Unity reads the version and product name from the player
        /// settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Game"; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        internal static void Reload()
        {
            _values = null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void SetInt(string key, int value) { Values[key] = (long)value; }
        public static void SetFloat(string key, float value) { Values[key] = (double)value; }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is long ? (int)(long)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is double ? (float)(double)v : defaultValue;
        }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        /// <summary>
        /// Unity also saves PlayerPrefs on quitting; here the file is written only by Save and
        /// DeleteAll.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }
}
