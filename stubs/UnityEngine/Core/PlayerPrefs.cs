// Stands in for Unity's PlayerPrefs: ints, floats and strings kept in memory and in PlayerPrefs.json under
// Application.persistentDataPath (written by Save and when the player quits).
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public partial class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    public partial class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static readonly object s_Lock = new object();
        internal static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        public static void SetInt(string key, int value) { lock (s_Lock) s_Values[key] = value; }
        public static void SetFloat(string key, float value) { lock (s_Lock) s_Values[key] = value; }
        public static void SetString(string key, string value) { lock (s_Lock) s_Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { lock (s_Lock) return s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { lock (s_Lock) return s_Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (s_Lock) return s_Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { lock (s_Lock) return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) s_Values.Remove(key); }
        public static void DeleteAll() { lock (s_Lock) s_Values.Clear(); }

        /// <summary>
        /// Unity keeps prefs in platform storage, such as the registry on Windows or a plist on
        /// macOS. This stub writes every key to FilePath as a JSON entry holding its type and
        /// value.
        /// </summary>
        public static void Save()
        {
            var o = new JObject();
            lock (s_Lock)
                foreach (var kv in s_Values)
                    o[kv.Key] = new JObject { ["type"] = kv.Value is int ? "int" : kv.Value is float ? "float" : "string", ["value"] = JToken.FromObject(kv.Value) };
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
        }

        internal static void Load()
        {
            lock (s_Lock)
            {
                s_Values.Clear();
                if (!File.Exists(FilePath)) return;
                try
                {
                    foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                    {
                        var type = (string)p.Value["type"];
                        var v = p.Value["value"];
                        s_Values[p.Name] = type == "int" ? (object)(int)v : type == "float" ? (object)(float)v : (string)v;
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message); }
            }
        }

        internal static void ClearMemory() { lock (s_Lock) s_Values.Clear(); }
    }
}
