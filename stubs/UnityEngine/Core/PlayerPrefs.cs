// Stand-in for UnityEngine's PlayerPrefs (Unity engine): small settings kept in a JSON file in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static readonly object s_Lock = new object();
        private static Store s_Store;
        private static string s_Path;

        private static Store Current
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (s_Store == null || s_Path != path)
                {
                    s_Path = path;
                    s_Store = Read(path);
                }
                return s_Store;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock)
            {
                Store store = Current;
                Remove(store, key);
                store.ints[key] = value;
                Write();
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock)
            {
                int value;
                return Current.ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_Lock)
            {
                Store store = Current;
                Remove(store, key);
                store.floats[key] = value;
                Write();
            }
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (s_Lock)
            {
                float value;
                return Current.floats.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                Store store = Current;
                Remove(store, key);
                store.strings[key] = value ?? string.Empty;
                Write();
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock)
            {
                string value;
                return Current.strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store store = Current;
                return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                Remove(Current, key);
                Write();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Store store = Current;
                store.ints.Clear();
                store.floats.Clear();
                store.strings.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Store store = Current;
                Write();
            }
        }

        private static void Remove(Store store, string key)
        {
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
        }

        private static Store Read(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    Store store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
                    if (store != null)
                    {
                        store.ints = store.ints ?? new Dictionary<string, int>();
                        store.floats = store.floats ?? new Dictionary<string, float>();
                        store.strings = store.strings ?? new Dictionary<string, string>();
                        return store;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs file " + path + " could not be read: " + e.Message);
            }
            return new Store();
        }

        private static void Write()
        {
            string temp = s_Path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(s_Store, Formatting.Indented));
            File.Copy(temp, s_Path, true);
            File.Delete(temp);
        }
    }
}
