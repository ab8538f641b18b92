// Stand-in for UnityEngine.PlayerPrefs (engine not available here): a JSON file PlayerPrefs.json under persistentDataPath,
// read at first use, written on Save and when the application quits.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

        static string FilePath => Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json");
        static Store S
        {
            get
            {
                if (store == null)
                {
                    try { store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), Options) : null; }
                    catch (JsonException e) { Debug.LogError("PlayerPrefs file unreadable: " + e.Message); }
                    store = store ?? new Store();
                }
                return store;
            }
        }
        internal static void Forget() { store = null; }

        /// <summary>
        /// There is no SetFloat or GetFloat here, unlike Unity, so the floats table is filled only
        /// from the file.
        /// </summary>
        public static void SetInt(string key, int value) { DeleteKey(key); S.ints[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); S.strings[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteKey(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
        public static void DeleteAll() { store = new Store(); }
        public static void Save()
        {
            if (store == null) return;
            Directory.CreateDirectory(Engine.PersistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store, Options));
        }
    }
}
