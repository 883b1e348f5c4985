// Part of the headless stand-in for the Unity engine: PlayerPrefs, kept in a JSON file (PLAYERPREFS_FILE, else persistentDataPath/playerprefs.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static bool loaded;

        // Not Unity API: where the prefs are kept.
        public static string FilePath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                return string.IsNullOrEmpty(env) ? Path.Combine(Application.persistentDataPath, "playerprefs.json") : env;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            EnsureLoaded();
            return values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        private static void Set(string key, object value)
        {
            EnsureLoaded();
            values[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            EnsureLoaded();
            values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            EnsureLoaded();
            values.Clear();
            Save();
        }

        public static void Save()
        {
            EnsureLoaded();
            Dictionary<string, int> ints = new Dictionary<string, int>();
            Dictionary<string, float> floats = new Dictionary<string, float>();
            Dictionary<string, string> strings = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                if (pair.Value is int i)
                {
                    ints[pair.Key] = i;
                }
                else if (pair.Value is float f)
                {
                    floats[pair.Key] = f;
                }
                else
                {
                    strings[pair.Key] = (string)pair.Value;
                }
            }
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            var data = new Dictionary<string, object> { ["ints"] = ints, ["floats"] = floats, ["strings"] = strings };
            File.WriteAllText(path, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void EnsureLoaded()
        {
            if (!loaded)
            {
                Load();
            }
        }

        // Rereads the file (Engine.Reset calls this).
        internal static void Load()
        {
            loaded = true;
            values.Clear();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement root = doc.RootElement;
                if (root.TryGetProperty("ints", out JsonElement ints))
                {
                    foreach (JsonProperty p in ints.EnumerateObject())
                    {
                        values[p.Name] = p.Value.GetInt32();
                    }
                }
                if (root.TryGetProperty("floats", out JsonElement floats))
                {
                    foreach (JsonProperty p in floats.EnumerateObject())
                    {
                        values[p.Name] = p.Value.GetSingle();
                    }
                }
                if (root.TryGetProperty("strings", out JsonElement strings))
                {
                    foreach (JsonProperty p in strings.EnumerateObject())
                    {
                        values[p.Name] = p.Value.GetString();
                    }
                }
            }
        }
    }
}
