// Stand-in for the Unity engine's player loop (UnityEngine): the host that tests drive in place of the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

        // Raised each frame after coroutines and invokes with the scaled delta (tweens, animators).
        internal static event Action<float> FrameTick;

        // Raised by ResetAll, for the other stand-ins to drop their state.
        internal static event Action Cleared;

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            objects.Remove(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.ToArray();
        }

        internal static void AddBehaviour(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            pendingDestroys.Add(obj);
        }

        internal static Object Prefab(string path)
        {
            return prefabs.TryGetValue(path, out Object p) ? p : null;
        }

        // Runs frames: Start, FixedUpdate (once per fixed step of time passed: none or several a frame),
        // Update, coroutines, Invokes, FrameTick, LateUpdate, then pending destroys.
        public static void Step(float deltaTime = 1f / 60f, int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Time.frameCount++;
                Time.deltaTime = deltaTime * Time.timeScale;
                Time.timeAsDouble += Time.deltaTime;
                behaviours.RemoveAll(b => b.destroyed);

                MonoBehaviour[] live = behaviours.ToArray();
                foreach (MonoBehaviour b in live)
                {
                    if (!b.started && !b.destroyed && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        b.CallMessage("Start");
                    }
                }
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.timeAsDouble + 1e-5)
                {
                    Time.fixedTime += Time.fixedDeltaTime;
                    Send(live, "FixedUpdate");
                }
                Send(live, "Update");

                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (!co.done && co.Ready)
                    {
                        co.Advance();
                    }
                }

                foreach (PendingInvoke inv in invokes.ToArray())
                {
                    if (inv.due > Time.timeAsDouble + 1e-5 || !invokes.Contains(inv))
                    {
                        continue;
                    }
                    invokes.Remove(inv);
                    inv.owner.RunInvoke(inv.method);
                }

                FrameTick?.Invoke(Time.deltaTime);
                Send(live, "LateUpdate");

                foreach (Object obj in pendingDestroys.ToArray())
                {
                    pendingDestroys.Remove(obj);
                    Object.DestroyImmediate(obj);
                }
            }
        }

        static void Send(MonoBehaviour[] live, string message)
        {
            foreach (MonoBehaviour b in live)
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.CallMessage(message);
                }
            }
        }

        // What Application.OpenURL was given, oldest first.
        public static IReadOnlyList<string> OpenedUrls => Application.openedUrls;

        public static void SetMousePosition(Vector3 p)
        {
            Input.mouse = p;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            Input.keys.TryGetValue(key, out var s);
            Input.keys[key] = Input.Press(s, down);
        }

        // Makes the object a prefab asset loaded from that Resources path: it leaves the scene
        // (no longer active in the hierarchy, updated or found) and is copied by Instantiate.
        public static void RegisterPrefab(string resourcesPath, Object prefab)
        {
            GameObject go = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (go != null && !go.isAsset)
            {
                GameObject.ChangeActivation(go.transform, () =>
                {
                    go.transform.SetParentRaw(null);
                    go.isAsset = true;
                });
            }
            prefabs[resourcesPath] = prefab;
        }

        public static void SendApplicationPause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
            if (paused)
            {
                PlayerPrefs.Save();
            }
        }

        public static void SendApplicationQuit()
        {
            SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.CallMessage(message, arg);
                }
            }
        }

        // Ends every object without messages, forgets prefabs and loaded assets, resets time, input
        // and PlayerPrefs (memory and file), then raises Cleared.
        public static void ResetAll()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            prefabs.Clear();
            Resources.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Debug.unityLogger.logEnabled = true;
            PlayerPrefs.DeleteAllAndFile();
            Cleared?.Invoke();
        }

        // What a relaunch sees: PlayerPrefs as last saved to the file.
        public static void ReloadPlayerPrefs()
        {
            PlayerPrefs.Load();
        }
    }
}
