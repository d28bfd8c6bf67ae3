// Stand-in for the engine's UnityEngine.PlayerPrefs: int, float and string values by key, kept in the file
// PlayerPrefs.json under Application.persistentDataPath. The file is read on first use (and again when that folder
// changes) and written on every Set, Delete and Save, so values survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private const string FileName = "PlayerPrefs.json";
        private static readonly object s_Lock = new object();
        private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };
        private static Store s_Store;
        private static string s_LoadedFrom;

        private static string filePath => Path.Combine(Application.persistentDataPath, FileName);

        private static Store store()
        {
            string path = filePath;
            if (s_Store != null && s_LoadedFrom == path) return s_Store;
            s_Store = null;
            if (File.Exists(path))
            {
                try { s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Json); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
            }
            s_Store = s_Store ?? new Store();
            s_Store.ints = s_Store.ints ?? new Dictionary<string, int>();
            s_Store.floats = s_Store.floats ?? new Dictionary<string, float>();
            s_Store.strings = s_Store.strings ?? new Dictionary<string, string>();
            s_LoadedFrom = path;
            return s_Store;
        }

        /// <summary>
        /// Every call rewrites the whole file, first to a temporary file that is then moved over
        /// the old one. The engine instead keeps changes in memory and writes them to disk only on
        /// Save or when the application quits, so here Save rewrites what is already stored.
        /// </summary>
        private static void write()
        {
            Store s = store();
            string path = s_LoadedFrom;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(s, s_Json));
            File.Move(tmp, path, true);
        }

        // A key holds one value: setting it under one type drops it from the others.
        private static void forget(Store s, string key)
        {
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock) { Store s = store(); forget(s, key); s.ints[key] = value; write(); }
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_Lock) { Store s = store(); forget(s, key); s.floats[key] = value; write(); }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock) { Store s = store(); forget(s, key); s.strings[key] = value ?? ""; write(); }
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock) return store().ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_Lock) return store().floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock) return store().strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static string GetString(string key) => GetString(key, "");

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store s = store();
                return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock) { forget(store(), key); write(); }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Store s = store();
                s.ints.Clear();
                s.floats.Clear();
                s.strings.Clear();
                write();
            }
        }

        public static void Save()
        {
            lock (s_Lock) write();
        }
    }
}
