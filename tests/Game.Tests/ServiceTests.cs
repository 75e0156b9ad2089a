/*
 * Tests the game's ads, leaderboard, local notifications, rate prompt, sound and score effects by
 * driving a scene through SceneFixture. Each test launches or builds a fixture, plays and ends
 * rounds, and sends pause, resume and quit events through EngineHost. It then checks what the
 * IronSource agent, the NPBinding services, PlayerPrefs and the scene objects recorded. The
 * helpers prepare state before a round: SaveRound writes a round that the next Play resumes, Away
 * fakes a stay in the background of a given length, and OpenRevive runs game over until the revive
 * popup shows. Setting is one shared CommonSetting instance, so a value a test changes stays
 * changed for the rest of that test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA;
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
    /// <summary>Ads, the leaderboard, notifications and the rate prompt, sound and effects.</summary>
    public class ServiceTests
    {
        static IronSource Ads => IronSource.Agent;
        static GameServices Services => NPBinding.GameServices;
        static List<CrossPlatformNotification> Pushes => NPBinding.NotificationService.ScheduledNotifications;
        static CommonSetting Setting => SdbInstance<CommonSetting>.Get();
        /// <summary>
        /// Deserialises the "UserInfo" entry in PlayerPrefs on every access, so it shows what was
        /// last written to storage rather than the in-memory user.
        /// </summary>
        static UserInfo SavedUser => FastJson.Deserialize<UserInfo>(PlayerPrefs.GetString("UserInfo"));

        /// <summary>
        /// Checks a coin total in three places: the in-memory user, the scene's coinText label and
        /// the saved copy. A reward therefore has to be applied, displayed and saved before this
        /// passes.
        /// </summary>
        static void AssertCoins(SceneFixture f, SceneBase scene, int coins)
        {
            Assert.Equal(coins, f.User.coin.val);
            Assert.Equal(coins.ToString(), Get<Text>(scene.coinArea, "coinText").text);
            Assert.Equal(coins, SavedUser.coin.val);
        }

        /// <summary>The app goes to the background and comes back; the saved time says it left minutes ago.</summary>
        static void Away(SceneFixture f, double minutes)
        {
            // The leave time is backdated after the pause and before the resume, so the resume
            // finds a time that is the given number of minutes old.
            EngineHost.SendApplicationPause(true);
            GameDataManager2.adInfo_Cache.outDateTime.val = DateTime.Now.AddMinutes(-minutes);
            EngineHost.SendApplicationPause(false);
            // One second gives the resume handling time to run before the caller asserts.
            f.Wait(1f);
        }

        /// <summary>Saves a round to resume: board cells of shape 7 where filled, and straight-three shapes (id 2) in the tray.</summary>
        static void SaveRound(Func<int, int, bool> filled, int shapes)
        {
            var g = new GameSituation();
            // Clears the round, using the changeCount value from GameSetting.
            g.ResetGameSituation(SdbInstance<GameSetting>.Get().changeCount);
            // Covers the whole 8 by 8 board; cells the predicate rejects stay as the reset left
            // them.
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                    if (filled(x, y))
                        g.boardData[x, y] = new SaveBlockData { onBlockType = OnBlockType.NormalBlock, shapeID = 7 };
            // Each tray shape has three NormalBlock cells in a 3 by 1 array, with shape id 2.
            for (int i = 0; i < shapes; i++)
                g.shapeDataList.Add(new SaveShapeData
                {
                    blockArr = new bool[3, 1] { { true }, { true }, { true } }, shapeID = 2,
                    onBlockTypes = Enumerable.Repeat(OnBlockType.NormalBlock, 3).ToList()
                });
            // Stored as GameSituation JSON, which the fixture's next Play loads.
            GameDataManager2.Instance.SaveDataToJson(DataType.GameSituation, g);
        }

        static int Filled(SceneFixture f)
        {
            // Counts every board cell that is not None. For example, a full board after a revive
            // that clears 25 cells gives 64 - 25 = 39.
            return f.Board.GetSaveBoardData().Cast<SaveBlockData>().Count(c => c.onBlockType != OnBlockType.None);
        }

        static GameOverAdPopup OpenRevive(SceneFixture f)
        {
            // The popup is fetched before game over so the wait below can read its isShown flag.
            var popup = (GameOverAdPopup)f.Popups.GetPopup(PopupType.GameOverAdPopup);
            f.Game.OnGameOver();
            f.Until(() => f.TopPopup == PopupType.GameOverAdPopup && popup.isShown);
            return popup;
        }

        #region Ads
        [Fact]
        public void Banner_ShownDuringRound_HiddenInBackgroundAndOnTitle()
        {
            var f = SceneFixture.Launch();
            f.Wait(1f);
            // On the title screen just after launch there is no banner.
            Assert.False(Ads.IsBannerShown);

            f.Play();
            Assert.True(Ads.IsBannerShown);
            EngineHost.SendApplicationPause(true);
            // Pausing hides the banner at once, without waiting a frame; the resume needs a second
            // before it shows again.
            Assert.False(Ads.IsBannerShown);
            EngineHost.SendApplicationPause(false);
            f.Wait(1f);
            Assert.True(Ads.IsBannerShown);

            f.EndRound();
            f.Result.OnPressedHomeButton();
            // Waits for the scene change to finish so the check runs on the title scene.
            f.Until(() => !f.Scenes.IsTransition);
            Assert.False(Ads.IsBannerShown);
        }

        [Fact]
        public void LeavingResult_ByReplayOrHome_ShowsInterstitial()
        {
            var f = SceneFixture.Launch();
            f.Play();
            f.EndRound();
            // Reaching the result screen shows no interstitial. Each way of leaving it then adds
            // one "DefaultInter".
            Assert.Empty(Ads.ShownInterstitials);

            f.Result.OnPressedRePlayButton();
            f.Until(f.TrayReady);
            Assert.Equal(new[] { "DefaultInter" }, Ads.ShownInterstitials);

            f.EndRound();
            f.Result.OnPressedHomeButton();
            f.Until(() => !f.Scenes.IsTransition);
            Assert.Equal(new[] { "DefaultInter", "DefaultInter" }, Ads.ShownInterstitials);
        }

        [Fact]
        public void BackToRound_AfterMinIntervalAway_ShowsInterstitial_SoonerNot()
        {
            var f = SceneFixture.Launch();
            f.Play();
            // The interval is the boundary. For example, with 5, a 4-minute stay shows nothing and
            // a 5-minute stay shows one interstitial, so the check is inclusive.
            int minutes = Setting.ingameInsterstitialMinInterval;

            Away(f, minutes - 1);
            Assert.Empty(Ads.ShownInterstitials);
            Away(f, minutes);
            Assert.Single(Ads.ShownInterstitials);
            // The interstitial plays over the round; the game stays in the in-game scene.
            Assert.Equal(SceneType.InGameScene, f.Scenes.currSceneType);
        }

        [Fact]
        public void ReturnInterstitial_NotOffRound_NotDuringVideo_NotAtGameOver_NotWhenIntervalIsMinusOne()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            // Off-round, on the title: even a 120-minute stay shows nothing.
            Away(f, 120);
            Assert.Empty(Ads.ShownInterstitials);

            f.Play();
            // The video takes the app to the background; its pause is not a leave.
            Get<FreeCoinButton>(f.InGame, "freeCoinButton").OnPressedFreeCoinButton();
            Away(f, 120);
            Assert.Empty(Ads.ShownInterstitials);

            // While the revive popup is open, a return is not treated as a leave either.
            var popup = OpenRevive(f);
            Away(f, 120);
            Assert.Empty(Ads.ShownInterstitials);
            // Reviving with coins clears gameEndState, so the next stays below count as normal
            // in-round leaves.
            popup.OnPressedCoinButton();
            f.Wait(2f);
            Assert.Equal(GameEndState.None, f.Data.gameEndState);

            int minutes = Setting.ingameInsterstitialMinInterval;
            // With -1 the return interstitial is off; the value is restored afterwards and the
            // same stay then shows exactly one.
            Setting.ingameInsterstitialMinInterval = -1;
            Away(f, 120);
            Assert.Empty(Ads.ShownInterstitials);
            Setting.ingameInsterstitialMinInterval = minutes;
            Away(f, 120);
            Assert.Single(Ads.ShownInterstitials);
        }

        [Fact]
        public void CoinVideo_FromShopRoundAndResultBanner_AddsAdRewardShownAndSaved()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            // The running total starts from the current coins and grows by adReward after each of
            // the three videos.
            int coins = f.User.coin.val, reward = Setting.adReward;

            f.Popups.ShowPopup(PopupType.ShopPopup);
            f.Until(() => f.Popups.GetPopup(PopupType.ShopPopup).isShown);
            var shopButton = f.Popups.GetPopup(PopupType.ShopPopup).GetComponentsInChildren<FreeShopCoinButton>()[0];
            // The button being interactable means a coin video can be shown from the shop.
            Assert.True(shopButton.GetComponent<Button>().interactable);
            shopButton.OnPressedCoinButton();
            f.Wait(1f);
            AssertCoins(f, f.Title, coins += reward);

            f.Play();
            var roundButton = Get<FreeCoinButton>(f.InGame, "freeCoinButton");
            Assert.True(roundButton.GetComponent<Button>().interactable);
            roundButton.OnPressedFreeCoinButton();
            f.Wait(1f);
            AssertCoins(f, f.InGame, coins += reward);

            f.EndRound();
            f.Wait(1f);
            var banner = f.Result.GetComponentsInChildren<CoinRewardBanner>()[0];
            // Alpha 1 means the result screen's banner is fully shown and can be pressed.
            Assert.Equal(1f, banner.GetComponent<CanvasGroup>().alpha);
            banner.OnPressedBanner();
            // Pressing the banner starts a new round, so the coins are then checked on the in-game
            // scene.
            f.Until(f.TrayReady);
            f.Wait(1f);
            AssertCoins(f, f.InGame, coins += reward);
            // All three entry points use the same "CoinReward" placement.
            Assert.Equal(Enumerable.Repeat("CoinReward", 3), Ads.ShownRewardedVideos);
        }

        [Fact]
        public void ReviveVideo_Revives_ClearingAFiveByFiveHole()
        {
            var f = SceneFixture.Launch();
            // A full board with one tray shape, so the revive's 5 by 5 clear can be counted
            // exactly.
            SaveRound((x, y) => true, 1);
            f.Play();
            int coins = f.User.coin.val;
            var popup = OpenRevive(f);
            Assert.True(Get<Button>(popup, "adButton").interactable);

            popup.OnPressedShowAdButton();
            f.Wait(2f);
            Assert.Null(f.TopPopup);
            Assert.Equal(GameEndState.None, f.Data.gameEndState);
            Assert.Equal(SceneType.InGameScene, f.Scenes.currSceneType);
            Assert.Equal(64 - 25, Filled(f));
            // Reviving by video costs no coins.
            Assert.Equal(coins, f.User.coin.val);
            Assert.Equal(new[] { "ContinueReward" }, Ads.ShownRewardedVideos);
        }

        [Fact]
        public void VideoClosedBeforeReward_ChangesNothing()
        {
            var f = SceneFixture.Launch();
            f.Play();
            int coins = f.User.coin.val;
            // The flag is set again before the revive video, because the test needs both videos
            // closed early.
            IronSource.CloseNextVideoBeforeReward = true;
            Get<FreeCoinButton>(f.InGame, "freeCoinButton").OnPressedFreeCoinButton();
            f.Wait(1f);
            AssertCoins(f, f.InGame, coins);

            var popup = OpenRevive(f);
            IronSource.CloseNextVideoBeforeReward = true;
            popup.OnPressedShowAdButton();
            f.Wait(2f);
            // The popup stays open with the revive still pending, but its ad button is disabled,
            // so the video can't be retried.
            Assert.Equal(PopupType.GameOverAdPopup, f.TopPopup);
            Assert.Equal(GameEndState.ReviveBoard, f.Data.gameEndState);
            Assert.False(Get<Button>(popup, "adButton").interactable);
            // Both videos count as shown even though neither paid a reward.
            Assert.Equal(2, Ads.ShownRewardedVideos.Count);
        }

        [Fact]
        public void AdManager_NotInitialisedOrAdsRemoved_ShowsNoBannerOrInterstitial()
        {
            // Built but not started, so AdManager is not initialised and each call below has no
            // effect.
            SceneFixture.Build();
            var ads = AdManager.Instance;
            ads.ShowBanner(true);
            ads.ShowInterstitial();
            Assert.False(ads.IsRewardedVideoReady(RewardPlacement.CoinReward));
            Assert.False(Ads.IsBannerShown);
            Assert.Empty(Ads.ShownInterstitials);

            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            // The next purchase completes as paid, so pressing the remove-ads button finishes the
            // purchase.
            StandInStore.MarkNextPurchasePaid("remove_ad");
            f.Title.OnPressedRemoveAdsButton();
            // Two frames let the purchase result reach saved storage.
            f.Frames(2);
            Assert.True(SavedUser.isRemoveAd.val);
            f.Play();
            Assert.False(Ads.IsBannerShown);
            // A long stay in the middle of the round shows no interstitial once ads are removed.
            Away(f, 120);
            f.EndRound();
            f.Result.OnPressedRePlayButton();
            f.Until(f.TrayReady);
            Assert.False(Ads.IsBannerShown);
            Assert.Empty(Ads.ShownInterstitials);

            // After a relaunch the removal still applies to banners, while coin videos stay
            // available.
            f = f.Relaunch();
            f.Play();
            f.Wait(1f);
            Assert.False(Ads.IsBannerShown);
            Assert.True(AdManager.Instance.IsRewardedVideoReady(RewardPlacement.CoinReward));
        }
        #endregion

        #region Leaderboard
        [Fact]
        public void Leaderboard_SignedInAtStart_RoundEndReportsScore_RankingShowsIt_SigningInWhenSignedOut()
        {
            var f = SceneFixture.Launch();
            // The player is signed in automatically at launch.
            Assert.True(Services.LocalUser.IsAuthenticated);
            f.Play();
            // Places a shape so the round has a score to report.
            Assert.True(f.Drag(f.Slot(0), 0, 0));
            f.Wait(1f);
            long score = f.Data.Score;
            f.EndRound();
            // Ending the round reports exactly that score, once, to "high_score".
            Assert.Equal(new[] { score }, Services.ReportedScores["high_score"]);

            f.Result.OnPressedRankingButton();
            Assert.Equal(new[] { "high_score" }, Services.ShownLeaderboards);

            // Signing out first shows that pressing Ranking on the title signs in again before
            // opening the leaderboard.
            Services.LocalUser.SignOut(null);
            f.Result.OnPressedHomeButton();
            f.Until(() => !f.Scenes.IsTransition);
            f.Title.OnPressedBottomButtons("Ranking");
            Assert.True(Services.LocalUser.IsAuthenticated);
            Assert.Equal(2, Services.ShownLeaderboards.Count);
        }

        [Fact]
        public void SavedFailedSignIn_SkipsSignInAndReports_UntilRankingSignsIn()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            Services.LocalUser.SignOut(null);
            // With sign-in set to fail, pressing Ranking opens nothing and saves the failure in
            // isPlayServiceFailed.
            Services.LocalUser.SignInFails = true;
            f.Title.OnPressedBottomButtons("Ranking");
            Assert.Empty(Services.ShownLeaderboards);
            Assert.True(SavedUser.isPlayServiceFailed.val);

            // After the relaunch the saved failure means no sign-in is tried at start and no
            // scores are reported.
            f = f.Relaunch();
            Assert.False(Services.LocalUser.IsAuthenticated);
            f.Play();
            f.EndRound();
            Assert.Empty(Services.ReportedScores);

            // Pressing Ranking by hand signs in, shows the leaderboard and clears the saved
            // failure.
            f.Result.OnPressedRankingButton();
            Assert.True(Services.LocalUser.IsAuthenticated);
            Assert.Single(Services.ShownLeaderboards);
            Assert.False(SavedUser.isPlayServiceFailed.val);
        }
        #endregion

        #region Notifications and rate prompt
        [Fact]
        public void Start_ClearsLastSessionsNotificationsAndBadge_ReturnCancels_BackgroundAndQuitReschedule()
        {
            var f = SceneFixture.Launch();
            // One notification is scheduled for each configured day interval.
            int[] days = Setting.localPushDayIntervals;
            EngineHost.SendApplicationQuit();
            var old = Pushes.ToList();
            Assert.Equal(days.Length, old.Count);
            // The badge is set so the check after the relaunch can see the start clear it.
            NPBinding.Utility.SetApplicationIconBadgeNumber(1);

            // The quit is sent already; the start clears what the last session left.
            f = f.Relaunch(quit: false);
            Assert.Equal(0, NPBinding.Utility.BadgeNumber);
            Assert.Equal(days.Length, Pushes.Count);
            // The start replaces the last session's notifications with a fresh set.
            Assert.DoesNotContain(Pushes, old.Contains);

            NPBinding.Utility.SetApplicationIconBadgeNumber(1);
            // A resume, even without a pause before it, cancels every scheduled notification and
            // clears the badge.
            EngineHost.SendApplicationPause(false);
            Assert.Empty(Pushes);
            Assert.Equal(0, NPBinding.Utility.BadgeNumber);

            EngineHost.SendApplicationPause(true);
            Assert.Equal(days.Length, Pushes.Count);
            for (int i = 0; i < days.Length; i++)
            {
                // Each fire date falls within 0.001 day (about 86 seconds) below its interval,
                // because time passes between scheduling and this check.
                Assert.InRange((Pushes[i].FireDate - DateTime.Now).TotalDays, days[i] - 0.001, days[i]);
                Assert.Equal(ScriptLocalization.appName, Pushes[i].AndroidProperties.ContentTitle);
                Assert.Equal(ScriptLocalization.push1, Pushes[i].AlertBody);
            }

            EngineHost.SendApplicationQuit();
            // A quit after a pause keeps a single set of notifications.
            Assert.Equal(days.Length, Pushes.Count);
        }

        [Fact]
        public void NotificationIntervals_FollowSetting_AndBackgroundOrQuitDoesNotDouble()
        {
            var f = SceneFixture.Build();
            // Changed before Start, so the first schedule already uses these intervals.
            Setting.localPushDayIntervals = new[] { 2, 30 };
            f.Start();
            // Whole days are recovered by rounding, because a little time has passed since
            // scheduling.
            Assert.Equal(new[] { 2, 30 }, Pushes.Select(p => (int)Math.Round((p.FireDate - DateTime.Now).TotalDays)));
            // Straight to the background after the start: the start's set is replaced, not added to.
            EngineHost.SendApplicationPause(true);
            Assert.Equal(new[] { 2, 30 }, Pushes.Select(p => (int)Math.Round((p.FireDate - DateTime.Now).TotalDays)));
            EngineHost.SendApplicationQuit();
            Assert.Equal(2, Pushes.Count);

            EngineHost.SendApplicationPause(false);
            // With no intervals configured, the next pause schedules nothing and the old set is
            // gone.
            Setting.localPushDayIntervals = new int[0];
            EngineHost.SendApplicationPause(true);
            Assert.Empty(Pushes);
        }

        [Fact]
        public void TenthFinishedRound_ResultShowsRateAlert()
        {
            var f = SceneFixture.Launch();
            f.Play();
            for (int round = 1; round <= 10; round++)
            {
                // No alert may appear before the tenth round has ended.
                Assert.Null(Alert.Current);
                f.EndRound();
                if (round < 10)
                {
                    f.Result.OnPressedRePlayButton();
                    f.Until(f.TrayReady);
                }
            }
            Assert.Equal(ScriptLocalization.reviewTitle, Alert.Current.Title);
            Alert.Current.PressPositive();
            // Accepting the prompt opens a URL that ends with the store identifier.
            Assert.EndsWith(NPSettings.Application.StoreIdentifier, EngineHost.OpenedUrls.Last());
        }
        #endregion

        #region Sound and effects
        [Fact]
        public void Effects_PlayWhenAsked_DelayedInOrder_NoneWhileSfxOff()
        {
            var f = SceneFixture.Launch();
            SaveRound((x, y) => false, 2);
            f.Play();
            // The effect source's log of one-shot clips; it is cleared so clips played while the
            // round loads don't count.
            var played = Get<AudioSource>(SoundManager.Instance, "effSource").playedOneShots;
            played.Clear();
            Assert.True(f.Drag(f.Slot(0), 0, 0));
            // Placing a shape plays only the landing clip.
            Assert.Equal(new[] { "LandBlock" }, played.Select(c => c.name));

            played.Clear();
            // Each effect waits its delay. At 0.2 s nothing has played, at 0.4 s ScoreText has,
            // and at 0.6 s HighScoreText follows, in delay order.
            SoundManager.Instance.PlayEffect(EffectSound.ScoreText, 0.3f);
            SoundManager.Instance.PlayEffect(EffectSound.HighScoreText, 0.5f);
            f.Wait(0.2f);
            Assert.Empty(played);
            f.Wait(0.2f);
            Assert.Equal(new[] { "ScoreText" }, played.Select(c => c.name));
            f.Wait(0.2f);
            Assert.Equal(new[] { "ScoreText", "HighScoreText" }, played.Select(c => c.name));

            f.Popups.ShowPopup(PopupType.SettingPopup);
            f.Until(() => f.Popups.GetPopup(PopupType.SettingPopup).isShown);
            ((SettingPopup)f.Popups.GetPopup(PopupType.SettingPopup)).OnToggleChangedSFX(false);
            f.CloseAllPopups();
            played.Clear();
            SoundManager.Instance.PlayEffect(EffectSound.ScoreText, 0.3f);
            Assert.True(f.Drag(f.Slot(1), 0, 3));
            f.Wait(1f);
            Assert.Empty(played);
            Assert.False(SavedUser.userSoundInfo.sfxOn);
        }

        [Fact]
        public void ScorePopup_ShowsPlusScoreInShapeColour_ThenGoesBackToPoolForNextClear()
        {
            var f = SceneFixture.Launch();
            // Fills columns 3 to 7 in rows 0 and 1, leaving x 0 to 2 open in each row, the gap
            // each three-cell tray shape is dropped into.
            SaveRound((x, y) => y < 2 && x >= 3, 2);
            f.Play();
            var pops = Get<Transform>(EffectManager.Instance, "_effectsParent").GetComponentsInChildren<ScoreEffect>(true);
            ScoreEffect Shown() => pops.SingleOrDefault(p => p.gameObject.activeSelf);
            // The first entry of breakLineScores, which is the text expected for each single
            // clear.
            string add = "+" + SdbInstance<GameSetting>.Get().gameScoreSetting.breakLineScores[0];
            Assert.Null(Shown());

            Assert.True(f.Drag(f.Slot(0), 0, 0));
            Assert.True(f.Until(() => Shown() != null, 2f));
            var first = Shown();
            Assert.Equal(add, Get<Text>(first, "_scoreText").text);
            // The box colour comes from the score background skin for shape id 2.
            Assert.Equal(SkinManager.Instance.GetScoreBGSkin(2), Get<Image>(first, "_boxBg").color);
            f.Wait(0.6f);
            // After 0.6 s the pop has grown to full scale, checked to two decimal places.
            Assert.Equal(1f, first.transform.localScale.x, 2);
            f.Wait(1f);
            // After another second it has gone back to inactive.
            Assert.Null(Shown());

            Assert.True(f.Drag(f.Slot(1), 0, 1));
            Assert.True(f.Until(() => Shown() != null, 2f));
            // The second clear reuses the same pooled object instead of creating a new one.
            Assert.Same(first, Shown());
            Assert.Equal(add, Get<Text>(first, "_scoreText").text);
        }
        #endregion
    }
}
