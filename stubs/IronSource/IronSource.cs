// Stand-in for the ironSource ads SDK (IronSource, IronSourceEvents and their types), so the game's ads run off the engine.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}

public enum IronSourceBannerPosition
{
    BOTTOM
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize();
}

public class IronSourcePlacement
{
    private readonly string placementName;

    public IronSourcePlacement(string placementName)
    {
        this.placementName = placementName;
    }

    public string getPlacementName()
    {
        return placementName;
    }

    public override string ToString()
    {
        return placementName;
    }
}

/// <summary>The SDK's callbacks; the stand-in raises them on the frame after the call.</summary>
public static class IronSourceEvents
{
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onBannerAdLoadedEvent;

    internal static void InterstitialAdClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoAdClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RewardedVideoAdRewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
    internal static void BannerAdLoaded() { onBannerAdLoadedEvent?.Invoke(); }

    internal static void Clear()
    {
        onInterstitialAdClosedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onBannerAdLoadedEvent = null;
    }
}

/// <summary>
/// The SDK's agent. After init a rewarded video is available; showing one is rewarded and then
/// closed; an interstitial is ready once loaded; nothing is capped; the banner only changes its
/// shown state. Results arrive on the next frame, as the SDK's own callbacks do.
/// </summary>
public class IronSource
{
    private static IronSource agent;
    private static readonly List<Action> pending = new List<Action>();

    /// <summary>Test hook: the next rewarded video is closed before its reward (once).</summary>
    public static bool CloseNextVideoBeforeReward;

    private bool isInit;
    private bool interstitialLoaded;

    /// <summary>Test hook: whether the banner is on screen.</summary>
    public bool IsBannerShown { get; private set; }

    /// <summary>Test hook: placements of the interstitials shown, in order.</summary>
    public List<string> ShownInterstitials { get; } = new List<string>();

    /// <summary>Test hook: placements of the rewarded videos shown, in order.</summary>
    public List<string> ShownRewardedVideos { get; } = new List<string>();

    public static IronSource Agent
    {
        get { return agent ?? (agent = new IronSource()); }
    }

    static IronSource()
    {
        EngineHost.FrameTick += _ => RunPending();
        EngineHost.Cleared += () =>
        {
            agent = null;
            pending.Clear();
            CloseNextVideoBeforeReward = false;
            IronSourceEvents.Clear();
        };
    }

    public void init(string appKey, params string[] adUnits)
    {
        isInit = true;
        pending.Add(() => IronSourceEvents.RewardedVideoAvailabilityChanged(true));
    }

    public void validateIntegration()
    {
    }

    public void setAdaptersDebug(bool enabled)
    {
    }

    public void shouldTrackNetworkState(bool track)
    {
    }

    public void onApplicationPause(bool paused)
    {
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        IsBannerShown = true;
        pending.Add(IronSourceEvents.BannerAdLoaded);
    }

    public void displayBanner()
    {
        IsBannerShown = true;
    }

    public void hideBanner()
    {
        IsBannerShown = false;
    }

    public void loadInterstitial()
    {
        interstitialLoaded = true;
    }

    public bool isInterstitialReady()
    {
        return interstitialLoaded;
    }

    public bool isInterstitialPlacementCapped(string placementName)
    {
        return false;
    }

    public void showInterstitial(string placementName)
    {
        if (!interstitialLoaded)
        {
            return;
        }
        interstitialLoaded = false;
        ShownInterstitials.Add(placementName);
        pending.Add(IronSourceEvents.InterstitialAdClosed);
    }

    public bool isRewardedVideoAvailable()
    {
        return isInit;
    }

    public bool isRewardedVideoPlacementCapped(string placementName)
    {
        return false;
    }

    public void showRewardedVideo(string placementName)
    {
        if (!isInit)
        {
            return;
        }
        ShownRewardedVideos.Add(placementName);
        if (CloseNextVideoBeforeReward)
        {
            CloseNextVideoBeforeReward = false;
            pending.Add(IronSourceEvents.RewardedVideoAdClosed);
            return;
        }
        pending.Add(() => IronSourceEvents.RewardedVideoAdRewarded(new IronSourcePlacement(placementName)));
        pending.Add(IronSourceEvents.RewardedVideoAdClosed);
    }

    private static void RunPending()
    {
        var now = pending.ToArray();
        pending.Clear();
        foreach (var action in now)
        {
            action();
        }
    }
}
