using System;
using System.Collections;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA
{
    public class AdManager : Singleton<AdManager>
    {
        public AdListener adListener;

        public bool isDebug;
        bool isInit;

        [HideInInspector] public bool isRewardVideoShown;
        public bool isRewarded;

        public bool isShowBannerDuringBackground { get; set; }
        private bool isLoadedBanner, isShownBanner;
        private Coroutine ChangeDelayCo;

        public void InitAdManager()
        {
            adListener = new AdListener();
             
            IronSource.Agent.init ("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);

            if (isDebug)
            {
                IronSource.Agent.validateIntegration();
                IronSource.Agent.setAdaptersDebug(true);
            }
            
            IronSource.Agent.shouldTrackNetworkState(true);
            
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
            
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;

            IronSourceEvents.onBannerAdLoadedEvent += OnLoadedBannerEvent;

            if (!GameDataManager2.userInfo_Cache.isRemoveAd.val)
            {
                IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
                IronSource.Agent.loadInterstitial();
            }

            isInit = true;
        }
        
        IEnumerator ChangeDelay(float delay)
        {
            float currTime = 0f;
            while (currTime <= delay)
            {
                currTime += Time.deltaTime;

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield break;
                }

                yield return null;
            }
        }

        Coroutine RestartCo(Coroutine stopCo, IEnumerator startCo)
        {
            if (stopCo != null)
            {
                StopCoroutine(stopCo);
                stopCo = null;
            }

            if (startCo != null)
                return StartCoroutine(startCo);

            return null;
        }

        public void ShowBanner(bool isShow)
        {
            if (!isInit) return;

            if (isShow)
            {
                if (GameDataManager2.userInfo_Cache.isRemoveAd.val)
                {
                    return;
                }
                
                if (isLoadedBanner)
                    IronSource.Agent.displayBanner();
                else
                    IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
            }
            else
            {
                if (isLoadedBanner)
                    IronSource.Agent.hideBanner();
            }

            isShownBanner = isShow;
        }

        private void OnLoadedBannerEvent()
        {
            if (GameDataManager2.userInfo_Cache.isRemoveAd.val)
            {
                return;
            }
            
            Debug.Log("[AD] BANNER LOADED!!!");
            isLoadedBanner = true;

            if (!isShownBanner)
                IronSource.Agent.hideBanner();
        }

        public void ShowInterstitial(InterPlacement interPlacement = InterPlacement.DefaultInter)
        {
            if (!isInit) return;

            if (GameDataManager2.userInfo_Cache.isRemoveAd.val)
            {
                return;
            }
            
            if (IsCappedIntersitial(interPlacement))
            {
                return;
            }
            
            if (IronSource.Agent.isInterstitialReady())
            {
                IronSource.Agent.showInterstitial(interPlacement.ToString());
            }
            else
            {
                IronSource.Agent.loadInterstitial();
            }
        }

        public bool IsCappedIntersitial(InterPlacement intersitialPlacement)
        {
            return IronSource.Agent.isInterstitialPlacementCapped(intersitialPlacement.ToString());
        }    

        public void ShowInterstitial(DateTime oldTime, int intervalMin)
        {
            if (!isInit) return;

            if (SdbInstance<CommonSetting>.Get().ingameInsterstitialMinInterval == -1)
            {
                return;
            }

            if (GameDataManager2.userInfo_Cache.isRemoveAd.val)
            {
                return;
            }
            
            Debug.Log("TIME DIFF :" + (DateTime.Now - oldTime).TotalSeconds);
            int intervalSec = intervalMin * 60;
            if ((DateTime.Now - oldTime).TotalSeconds >= intervalSec)
                ShowInterstitial(InterPlacement.DefaultInter);
        }

        void InterstitialAdClosedEvent()
        {
            Debug.Log("[AD] INTER_AD_CLOSE");
            IronSource.Agent.loadInterstitial();
        }

        public void ShowRewradVideo(RewardPlacement rewardPlacement)
        {
            if (IsCapped(rewardPlacement))
            {
                Debug.Log("[AD] RewardVideo Capped!!, Placement: " + rewardPlacement.ToString());
                #if UNITY_EDITOR
                adListener.OnShowDoneRewardVideo(rewardPlacement);
                #endif
                return;
            }


            if (!IronSource.Agent.isRewardedVideoAvailable())
            {
                Debug.Log("[AD] RewardVideo Available Fail..");
                return;
            }

            if (isRewardVideoShown)
                return;

            isRewardVideoShown = true;
            isRewarded = false;
            IronSource.Agent.showRewardedVideo(rewardPlacement.ToString());
        }

        void RewardedVideoAvailabilityChangedEvent(bool available)
        {
            if (adListener.OnChangedRewardAvailablity != null)
            {
                adListener.OnChangedRewardAvailablity(available);
            }

            Debug.Log("[AD] Reward_Ad_Can_Availablitiy : " + available);
        }

        void RewardedVideoAdClosedEvent()
        {
            isRewardVideoShown = false;
            if (!isRewarded && adListener.OnNotCompletedContinueReward != null)
            {
                adListener.OnNotCompletedContinueReward();
            }

            Debug.Log("[AD] Reward_Ad_Close_Event");
        }

        void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
        {
            Debug.Log("[AD] Reward Event!: " + placement.ToString());
            isRewarded = true;
            string currPlacement = placement.getPlacementName();
            RewardPlacement rewardPlacement = (RewardPlacement) Enum.Parse(typeof(RewardPlacement), currPlacement);

            adListener.OnShowDoneRewardVideo(rewardPlacement);
        }

        public bool IsCapped(RewardPlacement rewardPlacement)
        {
            if (!isInit)
                return false;
            
            return IronSource.Agent.isRewardedVideoPlacementCapped(rewardPlacement.ToString());
        }

        public bool IsRewardedVideoReady(RewardPlacement rewardPlacement)
        {
            if (!isInit) return false;
            return IronSource.Agent.isRewardedVideoAvailable() && !IsCapped(rewardPlacement);
        }

        void OnApplicationPause(bool isPaused)
        {
            IronSource.Agent.onApplicationPause(isPaused);

            if (isShowBannerDuringBackground)
            {
                if (isPaused)
                {
                    ShowBanner(false);
                }
                else
                {
                    Invoke("ShowDelayBanner", 0.5f);
                }
            }
        }

        void ShowDelayBanner()
        {
            ShowBanner(true);
        }
    }
}
