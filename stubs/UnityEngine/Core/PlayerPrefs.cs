// Stand-in for Unity's PlayerPrefs: kept in PlayerPrefs.json under Application.persistentDataPath, so values survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;
        static readonly object gate = new object();

        public static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Store Data
        {
            get
            {
                var path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                    loadedFrom = path;
                }
                return store;
            }
        }

        static void Remove(Store s, string key)
        {
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (gate)
            {
                Remove(Data, key);
                Data.ints[key] = value;
                // Each set call writes the whole store to disk straight away, whereas Unity keeps
                // changes in memory until Save is called or the application quits.
                Save();
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (gate)
            {
                Remove(Data, key);
                Data.floats[key] = value;
                Save();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (gate)
            {
                Remove(Data, key);
                Data.strings[key] = value ?? "";
                Save();
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (gate)
                return Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (gate)
                return Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (gate)
                return Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (gate)
                return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                Remove(Data, key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                store = new Store();
                loadedFrom = FilePath;
                // DeleteAll also writes the empty store at once, while Unity waits for Save or
                // quit.
                Save();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                if (store == null)
                    return;
                Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
                File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(store, Formatting.Indented));
            }
        }
    }
}
