// Stand-in for Unity's UnityEngine.PlayerPrefs: key/value store kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's PlayerPrefs, this stub holds only float and string entries and has no SetInt,
    /// GetInt or DeleteKey.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                    // Each entry is {"type": "float"|"string", "value": ...}.
                    foreach (var p in doc.RootElement.EnumerateObject())
                    {
                        var v = p.Value.GetProperty("value");
                        switch (p.Value.GetProperty("type").GetString())
                        {
                            case "float": s_Values[p.Name] = v.GetSingle(); break;
                            default: s_Values[p.Name] = v.GetString(); break;
                        }
                    }
                }
                return s_Values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();

        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            if (s_Values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in s_Values)
                {
                    w.WriteStartObject(kv.Key);
                    if (kv.Value is float f) { w.WriteString("type", "float"); w.WriteNumber("value", f); }
                    else { w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, stream.ToArray());
        }

        /// <summary>Drops the in-memory values; the file is read again on next use.</summary>
        internal static void ResetCache() => s_Values = null;
    }
}
