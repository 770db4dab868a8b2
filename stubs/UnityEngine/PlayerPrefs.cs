// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key/value store kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() { EngineHost.Resetting += () => { s_Values = null; s_LoadedFrom = null; }; }

        static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (s_Values != null && s_LoadedFrom == path) return s_Values;
                s_Values = new Dictionary<string, object>();
                s_LoadedFrom = path;
                if (File.Exists(path))
                {
                    try
                    {
                        using var doc = JsonDocument.Parse(File.ReadAllText(path));
                        foreach (var p in doc.RootElement.EnumerateObject())
                        {
                            string t = p.Value.GetProperty("t").GetString();
                            var v = p.Value.GetProperty("v");
                            s_Values[p.Name] = t == "int" ? v.GetInt32() : t == "float" ? (object)v.GetSingle() : v.GetString();
                        }
                    }
                    catch (Exception e) { Console.WriteLine("[warning] PlayerPrefs: could not read " + path + ": " + e.Message); }
                }
                return s_Values;
            }
        }

        public static void Save()
        {
            var vals = Values;
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in vals)
                {
                    w.WriteStartObject(kv.Key);
                    switch (kv.Value)
                    {
                        case int i: w.WriteString("t", "int"); w.WriteNumber("v", i); break;
                        case float f: w.WriteString("t", "float"); w.WriteNumber("v", f); break;
                        default: w.WriteString("t", "string"); w.WriteString("v", (string)kv.Value); break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, ms.ToArray());
        }

        /// <summary>
        /// Each set call writes the whole file at once, and so do DeleteKey and DeleteAll; Unity
        /// keeps changes in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T def) => Values.TryGetValue(key, out var v) && v is T t ? t : def;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }
}
