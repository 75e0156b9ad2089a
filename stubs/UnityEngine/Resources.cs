// Stand-in for the Unity engine's Resources (UnityEngine): prefabs the host registered, json settings assets and sound files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        // A registered prefab (or its component T), a ScriptableObject from Resources/<path>.json,
        // an AudioClip for a file Resources/<path>.*, else null. Assets are loaded once and kept.
        public static T Load<T>(string path) where T : Object
        {
            Object prefab = EngineHost.Prefab(path);
            if (prefab != null)
            {
                GameObject go = prefab as GameObject ?? (prefab as Component)?.gameObject;
                if (prefab is T match)
                {
                    return match;
                }
                return typeof(T) == typeof(GameObject) ? go as T : go?.GetComponent<T>();
            }
            if (loaded.TryGetValue(path, out Object asset) && asset != null && asset is T kept)
            {
                return kept;
            }
            string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            Object result = null;
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && File.Exists(full + ".json"))
            {
                var so = ScriptableObject.CreateInstance(typeof(T));
                JsonConvert.PopulateObject(File.ReadAllText(full + ".json"), so, UnityJson.Settings);
                result = so;
            }
            else if (typeof(T).IsAssignableFrom(typeof(AudioClip)) && Directory.Exists(Path.GetDirectoryName(full)))
            {
                string file = Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full) + ".*")
                    .FirstOrDefault(f => Path.GetExtension(f) != ".json" && Path.GetExtension(f) != ".meta");
                if (file != null)
                {
                    result = new AudioClip();
                }
            }
            if (result == null)
            {
                return null;
            }
            result.name = Path.GetFileName(path);
            loaded[path] = result;
            return (T)result;
        }

        // Loaded assets end (a kept reference then compares equal to null) and are forgotten.
        internal static void Clear()
        {
            foreach (Object o in loaded.Values)
            {
                o.destroyed = true;
            }
            loaded.Clear();
        }
    }
}
