// Stand-in for the Unity engine's PlayerPrefs: the values live in a JSON file in the player's data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store = new Store();
        static string file;

        internal static void Open(string path)
        {
            file = path;
            store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            store.ints[key] = value;
            // Each set, like DeleteKey, writes the whole file at once, where Unity keeps changes
            // in memory until Save or a normal quit.
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            store.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            store.strings[key] = value ?? "";
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => store.ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => store.floats.TryGetValue(key, out float v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue = "") => store.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static bool HasKey(string key) => store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        static void Remove(string key)
        {
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
        }

        public static void Save()
        {
            if (file != null)
                File.WriteAllText(file, JsonSerializer.Serialize(store));
        }
    }
}
