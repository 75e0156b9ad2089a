// Stand-in for the Unity engine's PlayerPrefs (UnityEngine): values in memory, written to a file on Save.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static readonly string FilePath = Path.Combine(Path.GetTempPath(), "unity-standin-" + System.Diagnostics.Process.GetCurrentProcess().Id, "playerprefs.json");

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        // The file holds each key as [kind, text]: "i" int, "f" float, "s" string.
        public static void Save()
        {
            Dictionary<string, string[]> file = values.ToDictionary(p => p.Key, p => p.Value is int i
                ? new[] { "i", i.ToString(CultureInfo.InvariantCulture) }
                : p.Value is float f ? new[] { "f", f.ToString("R", CultureInfo.InvariantCulture) } : new[] { "s", (string)p.Value });
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(file));
        }

        // Reads back what was last saved (nothing if never saved).
        internal static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
            {
                return;
            }
            foreach (var p in JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
            {
                values[p.Key] = p.Value[0] == "i" ? int.Parse(p.Value[1], CultureInfo.InvariantCulture)
                    : p.Value[0] == "f" ? float.Parse(p.Value[1], CultureInfo.InvariantCulture) : (object)p.Value[1];
            }
        }

        internal static void DeleteAllAndFile()
        {
            values.Clear();
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }
    }
}
