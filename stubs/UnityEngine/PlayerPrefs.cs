// Stand-in for the Unity engine's PlayerPrefs (UnityEngine): values in memory, written to a file on Save.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// The path contains the process id, so saved values are found again only within this
        /// process. Unity's PlayerPrefs carry over from one run of the game to the next.
        /// </summary>
        static readonly string FilePath = Path.Combine(Path.GetTempPath(), "unity-standin-" + System.Diagnostics.Process.GetCurrentProcess().Id, "playerprefs.json");

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void SetString(string key, string value) { values[key] = value; }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        // Reads back what was last saved (nothing if never saved).
        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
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
