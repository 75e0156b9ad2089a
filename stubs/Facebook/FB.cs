// Stand-in for the Facebook SDK's entry point (Facebook.Unity.FB): Init calls back at once and the SDK is then initialised.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        static FB()
        {
            EngineHost.Cleared += () => IsInitialized = false;
        }

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
        }
    }
}
