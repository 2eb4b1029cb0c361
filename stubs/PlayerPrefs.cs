// Stand-in for the Unity engine's PlayerPrefs: the values live in prefs.json under
// Application.persistentDataPath, so that a second start sees what the first saved.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            /// <summary>
            /// Ints and strings sit in separate maps here, so one key can hold one of each; Unity
            /// keeps one value per key, the one set last.
            /// </summary>
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_Store;
        private static string s_File;

        private static Store Current
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "prefs.json");
                if (file != s_File)
                {
                    s_File = file;
                    s_Store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return s_Store;
            }
        }

        internal static void Reload() { s_File = null; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Current.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Current.Ints[key] = value; }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Current.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Current.Strings[key] = value; }

        public static bool HasKey(string key) { return Current.Ints.ContainsKey(key) || Current.Strings.ContainsKey(key); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "prefs.json"), JsonSerializer.Serialize(Current));
        }
    }
}
