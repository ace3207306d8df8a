// Stand-in for the Unity engine's PlayerPrefs: a key/value dictionary kept in <StandIn.DataPath>/PlayerPrefs.json
// (loaded on first use, written by Save); only the members the game calls, plus the stand-in-only Reload.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;   // int or string

        static string FilePath { get { return Path.Combine(StandIn.DataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Reload();
                return values;
            }
        }

        /// <summary>Stand-in only: forget unsaved changes and read the file again (empty if there is none).</summary>
        public static void Reload()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    int i;
                    if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out i)) values[p.Name] = i;
                    else if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
                }
            }
        }

        /// <summary>
        /// Only this call writes the file in this stub, so values set without Save are lost when
        /// the process ends. Unity also writes PlayerPrefs to disk by itself when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
    }
}
