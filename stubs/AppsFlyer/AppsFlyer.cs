// Stand-in for the AppsFlyer SDK's entry point (global AppsFlyer): keeps the key and app id it is given.
using UnityEngine;

public static class AppsFlyer
{
    static AppsFlyer()
    {
        EngineHost.Cleared += () =>
        {
            DevKey = null;
            AppId = null;
        };
    }

    /// <summary>Test hook: the dev key set.</summary>
    public static string DevKey { get; private set; }

    /// <summary>Test hook: the app id set.</summary>
    public static string AppId { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setAppID(string appId)
    {
        AppId = appId;
    }

    public static void init(string devKey, string callbackObjectName)
    {
        DevKey = devKey;
    }
}
