// Stand-in for Unity's UnityEngine.PlayerPrefs (engine not available here): int, float and string values
// kept in <persistentDataPath>/PlayerPrefs.json, written at every change (so a new session after
// Engine.Reset reads them back). As in Unity, a getter asked for another type than stored gives the default.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static Dictionary<string, object> s_Values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                string path = FilePath;
                if (File.Exists(path))
                {
                    try
                    {
                        JObject root = JObject.Parse(File.ReadAllText(path));
                        foreach (KeyValuePair<string, JToken> p in root)
                        {
                            var entry = (JObject)p.Value;
                            string type = (string)entry["type"];
                            JToken v = entry["value"];
                            if (type == "int") s_Values[p.Key] = (int)v;
                            else if (type == "float") s_Values[p.Key] = (float)v;
                            else s_Values[p.Key] = (string)v;
                        }
                    }
                    catch (Exception e) when (e is JsonException || e is InvalidCastException || e is IOException)
                    {
                        Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
                    }
                }
                return s_Values;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                Values[key] = value;
                Save();
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock) return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);

        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);

        public static string GetString(string key) => Get(key, "");

        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static bool HasKey(string key)
        {
            lock (s_Lock) return Values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Values.Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                if (s_Values == null) return;
                var root = new JObject();
                foreach (KeyValuePair<string, object> p in s_Values)
                {
                    string type = p.Value is int ? "int" : p.Value is float ? "float" : "string";
                    root[p.Key] = new JObject { ["type"] = type, ["value"] = JToken.FromObject(p.Value) };
                }
                string path = FilePath;
                string tmp = path + ".tmp";
                File.WriteAllText(tmp, root.ToString(Formatting.Indented));
                File.Move(tmp, path, true);
            }
        }

        // Forget the cached values (they are read again from the file when next asked for).
        internal static void Reset()
        {
            lock (s_Lock) s_Values = null;
        }
    }
}
