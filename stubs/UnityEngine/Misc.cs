// Stand-in for the Unity engine's services (UnityEngine): Time, Random, Debug, Application, Screen, Input, Camera and assets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeAsDouble;

        public static float time => (float)timeAsDouble;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        internal static int frameCount;
        // The engine's default physics step; fixedTime is where the fixed steps have reached.
        internal const float fixedDeltaTime = 0.02f;
        internal static double fixedTime;

        internal static void Reset()
        {
            timeAsDouble = 0;
            fixedTime = 0;
            deltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // Max is exclusive for ints (min when max <= min).
        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }

        // Max is inclusive for floats.
        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max itself comes back only through float rounding,
            // while Unity's float Range can return max.
            return min + (float)rng.NextDouble() * (max - min);
        }
    }

    public sealed class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    // Messages go to the console unless the logger is off.
    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        static void Write(string prefix, object message)
        {
            if (unityLogger.logEnabled)
            {
                // Goes to standard output with a level prefix; Unity writes these to its own log
                // with a log type.
                Console.WriteLine(prefix + (message?.ToString() ?? "Null"));
            }
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    // A phone build: Android, online.
    public static class Application
    {
        internal static readonly List<string> openedUrls = new List<string>();
        internal static bool quitRequested;

        /// <summary>
        /// Fixed values here, where Unity reports the running device's platform and network state.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0.0";
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url)
        {
            // Only recorded; Unity hands the URL to the system to open.
            openedUrls.Add(url);
        }

        public static void Quit()
        {
            // Only a flag is set; Unity closes the player.
            quitRequested = true;
        }

        internal static void Reset()
        {
            openedUrls.Clear();
            quitRequested = false;
            targetFrameRate = -1;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size; Unity gives the current screen's pixels.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    // What the host set: the mouse (or one touch) and keys; "Down" holds for the frame after the press.
    public static class Input
    {
        internal static Vector3 mouse;
        internal static readonly Dictionary<KeyCode, (bool held, int downFrame)> keys = new Dictionary<KeyCode, (bool, int)>();

        public static Vector3 mousePosition => mouse;
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) { return keys.TryGetValue(key, out var s) && s.downFrame == Time.frameCount; }

        internal static (bool, int) Press((bool held, int downFrame) s, bool down)
        {
            return down && !s.held ? (true, Time.frameCount + 1) : (down, s.downFrame);
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            keys.Clear();
            multiTouchEnabled = true;
        }
    }

    // Screen points map to world points one to one on the x/y plane.
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }

    public class AudioClip : Object
    {
    }

    // Keeps its pixels in memory.
    public class Texture2D : Object
    {
        readonly int width;
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        /// <summary>
        /// Does nothing here; in Unity it uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }
}
