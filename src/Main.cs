/*
 * Game entry point. Start sets engine options, starts Facebook and AppsFlyer, initializes the
 * game's singleton managers in a fixed order, and opens the title scene. Facebook is initialized
 * or activated at launch and activated again on each resume, and OnHideUnity freezes game time
 * while Facebook hides the game.
 */
using FENLEVIA;
using UnityEngine;
using MPGamePackage;
using DG.Tweening;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using Object = UnityEngine.Object;

public class Main : MonoBehaviour
{
    void Start()
    {
        // Turns off Unity's logger, so every Debug.Log in the game, such as the AdManager and
        // BackKeyManager messages, is dropped.
        Debug.unityLogger.logEnabled = false;
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;

        DOTween.Init();

        if (!Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            Facebook.Unity.FB.ActivateApp();
        }

        //AppsFlyerInit
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

        // Data is initialized before ads, because InitAdManager reads
        // GameDataManager2.userInfo_Cache to decide whether to load the banner and interstitial.
        Singleton<GameDataManager2>.Instance.InitGameDataManager2();

        // Cross-promotion starts only when this is not the first access.
        if (!Singleton<GameDataManager2>.Instance.IsFirstAccess)
        {
            StartCoroutine(Singleton<CrossPromotionManager_new>.Instance.InitCrossPromotionMgr(true));
            StartCoroutine(Singleton<CrossPromotionManager_new>.Instance.WaitforShowIntersitial());
        }

        Singleton<AdManager>.Instance.InitAdManager();
        Singleton<GameServiceManager>.Instance.InitGameServiceManager();
        Singleton<BillingManager2>.Instance.InitBillingManager2();
        Singleton<NotificationManager>.Instance.InitNotificationManager();
        Singleton<SoundManager>.Instance.InitSoundManager(true);
        Singleton<PopupManager>.Instance.InitPopupManager();
        Singleton<GameSceneManager>.Instance.InitSceneManager();
        Singleton<SkinManager>.Instance.InitSkinManager();
        // BackKeyManager captures the PopupManager and GameSceneManager instances, so both are
        // initialized before it.
        Singleton<BackKeyManager>.Instance.InitBackKeyManager();
        Singleton<EffectManager>.Instance.PreInit();

        Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.TitleScene);
    }

    private void InitCallback()
    {
        if (Facebook.Unity.FB.IsInitialized)
        {
            Debug.Log("Facebook ACTIVATE!!");
            Facebook.Unity.FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialze the Facebook SDK");
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.ActivateApp();
            }
            else
            {
                // If the SDK is still not ready on resume, Init is called again and the app is
                // activated in its callback.
                Facebook.Unity.FB.Init(() =>
                {
                    Facebook.Unity.FB.ActivateApp();
                }, null);
            }
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // A timescale of 0 stops scaled time, so scaled tweens and WaitForSeconds waits pause
            // while the game is hidden.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
}
