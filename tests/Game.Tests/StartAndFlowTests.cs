/*
 * Covers the app from launch through the title, a round and the result screen, with each test
 * starting from SceneFixture.Launch. The tests drive buttons, drags, scene requests and the back
 * key. They wait on conditions such as TrayReady or IsTransition turning false before checking the
 * current scene, the popup stack, saved data and coins. QuitAsked and BgmPlaying read internal
 * state of Application and SoundManager, so a quit request and background music can be checked.
 */
using System.Linq;
using FENLEVIA;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Main.Start as the engine calls it, the title / in-game / result flow and the back key.</summary>
    public class StartAndFlowTests
    {
        /// <summary>
        /// Reads the static quitRequested value on Application. The back key tests expect it to
        /// stay false whenever a popup or transition takes the key.
        /// </summary>
        static bool QuitAsked => TestUtil.GetStatic<bool>(typeof(Application), "quitRequested");

        /// <summary>
        /// True while the sound manager's bgmSource is playing.
        /// </summary>
        static bool BgmPlaying => TestUtil.Get<AudioSource>(SoundManager.Instance, "bgmSource").isPlaying;

        [Fact]
        public void Start_FirstLaunch_ShowsTitleLoadsDataOpensDailyRewardPlaysBgmAndInitsAdsAndBilling()
        {
            var f = SceneFixture.Launch();
            var setting = SdbInstance<CommonSetting>.Get();

            Assert.Equal(SceneType.TitleScene, f.Scenes.currSceneType);
            Assert.True(f.IsShown(f.Title));
            Assert.False(f.IsShown(f.InGame));
            Assert.True(GameDataManager2.Instance.IsFirstAccess);
            Assert.True(PlayerPrefs.HasKey("UserInfo"));
            // The first launch has already granted the starting coins plus the first daily reward
            // while that popup sits on top.
            Assert.Equal(setting.beginCoin + setting.dailyRewards[0], f.User.coin.val);
            Assert.Equal(PopupType.DailyRewardPopup, f.TopPopup);
            Assert.True(f.Popups.GetPopup(PopupType.DailyRewardPopup).isShown);
            Assert.True(BgmPlaying);
            // A rewarded video must be ready for the coin reward, the banner hidden and billing
            // initialized.
            Assert.True(AdManager.Instance.IsRewardedVideoReady(RewardPlacement.CoinReward));
            Assert.False(IronSource.Agent.IsBannerShown);
            Assert.True(BillingManager2.Instance.IsInitialized());
        }

        [Fact]
        public void Start_SecondLaunchSameDay_HasNoDailyReward()
        {
            // A relaunch on the same day shows no popup and leaves the coin total equal to the
            // first launch's, so no second reward is added.
            var f = SceneFixture.Launch().Relaunch();

            Assert.Equal(SceneType.TitleScene, f.Scenes.currSceneType);
            Assert.True(f.IsShown(f.Title));
            Assert.False(GameDataManager2.Instance.IsFirstAccess);
            Assert.Null(f.TopPopup);
            var setting = SdbInstance<CommonSetting>.Get();
            Assert.Equal(setting.beginCoin + setting.dailyRewards[0], f.User.coin.val);
            Assert.True(BgmPlaying);
        }

        [Fact]
        public void Play_ShowsRoundWithEmptyEightByEightBoardAndThreeShapes()
        {
            var f = SceneFixture.Launch();
            f.Play();

            Assert.Equal(SceneType.InGameScene, f.Scenes.currSceneType);
            Assert.True(f.IsShown(f.InGame));
            Assert.False(f.IsShown(f.Title));
            Assert.Equal(new IntVec2(8, 8), f.Board.GetBoardSize());
            // The board holds 64 BoardBlock cells, and every saved cell is empty.
            Assert.Equal(64, f.Board.GetComponentsInChildren<BoardBlock>().Length);
            Assert.All(f.Board.GetSaveBoardData().Cast<SaveBlockData>(), c => Assert.Equal(OnBlockType.None, c.onBlockType));
            Assert.Equal(3, f.Tray.Count);
            Assert.All(new[] { 0, 1, 2 }, i => Assert.NotNull(f.Slot(i)));
        }

        [Fact]
        public void RoundEnd_ShowsResult_AndHomeGoesBackToTitle()
        {
            var f = SceneFixture.Launch();
            f.Play();
            // The drop at (0, 0) on the empty board must succeed and give a score above zero.
            Assert.True(f.Drag(f.Slot(0), 0, 0));
            f.Wait(1f);
            // This score must appear on the result screen and later in the title's best cell.
            int score = f.Data.Score;
            Assert.True(score > 0);

            f.EndRound();
            Assert.True(f.IsShown(f.Result));
            Assert.False(f.IsShown(f.InGame));
            Assert.Equal(score.ToString(), TestUtil.Get<Text>(f.Result, "scoreText").text);
            // The "In" clip's event brings in one banner: the coin video, as a video is ready.
            f.Wait(1f);
            // Full alpha means the coin reward banner has faded in.
            Assert.Equal(1f, SceneFixture.Child<CoinRewardBanner>(f.Result).GetComponent<CanvasGroup>().alpha);

            f.Result.OnPressedHomeButton();
            // The title is checked only after IsTransition turns false.
            f.Until(() => !f.Scenes.IsTransition);
            Assert.Equal(SceneType.TitleScene, f.Scenes.currSceneType);
            Assert.True(f.IsShown(f.Title));
            Assert.False(f.IsShown(f.Result));
            Assert.Equal(score.ToString(), TestUtil.Get<Text>(f.Title.bestCell, "scoreText").text);
        }

        [Fact]
        public void Replay_OnResult_StartsNewRound()
        {
            var f = SceneFixture.Launch();
            f.Play();
            Assert.True(f.Drag(f.Slot(0), 0, 0));
            f.Wait(1f);
            f.EndRound();

            // Replay must give score 0, an empty board, a full tray and a drag that works.
            f.Result.OnPressedRePlayButton();
            f.Until(f.TrayReady);
            Assert.Equal(SceneType.InGameScene, f.Scenes.currSceneType);
            Assert.True(f.IsShown(f.InGame));
            Assert.Equal(0, f.Data.Score);
            Assert.All(f.Board.GetSaveBoardData().Cast<SaveBlockData>(), c => Assert.Equal(OnBlockType.None, c.onBlockType));
            Assert.Equal(3, f.Tray.Count);
            Assert.True(f.Drag(f.Slot(0), 0, 0));
        }

        [Fact]
        public void ChangeScene_DuringTransition_IsDropped()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            f.User.isFirstTutorial.val = false;
            f.Title.OnPressedPlayButton();
            // After one frame the transition must already be under way, as the next assertion
            // checks.
            f.Frames(1);
            Assert.True(f.Scenes.IsTransition);

            // A request for the result scene mid-transition is expected to be ignored, so the
            // round still comes up.
            f.Scenes.ChangeScene(SceneType.ResultScene);
            f.Until(f.TrayReady);
            f.Wait(1f);
            Assert.Equal(SceneType.InGameScene, f.Scenes.currSceneType);
            Assert.True(f.IsShown(f.InGame));
            Assert.False(f.IsShown(f.Result));
        }

        [Fact]
        public void BackKey_WithPopupsOpen_ActsOnTopPopupOnly()
        {
            var f = SceneFixture.Launch();
            // The daily reward popup from the first launch is still open, so the stack holds two.
            f.Popups.ShowPopup(PopupType.SettingPopup);
            f.Until(() => f.Popups.GetPopup(PopupType.SettingPopup).isShown);
            Assert.Equal(2, f.Popups.popupStack.Count);

            // Each press closes only the top popup: Setting first, then the daily reward, with the
            // title kept and no quit.
            f.PressBack();
            f.Wait(1f);
            Assert.Equal(PopupType.DailyRewardPopup, f.TopPopup);
            Assert.False(f.Popups.GetPopup(PopupType.SettingPopup).isShown);

            f.PressBack();
            f.Wait(1f);
            Assert.Null(f.TopPopup);
            Assert.Equal(SceneType.TitleScene, f.Scenes.currSceneType);
            Assert.False(QuitAsked);
        }

        [Fact]
        public void BackKey_InRoundWithNoPopup_OpensPause()
        {
            var f = SceneFixture.Launch();
            f.Play();

            // In a round with no popup the back key opens Pause, and a second press closes it
            // without leaving the round.
            f.PressBack();
            f.Wait(1f);
            Assert.Equal(PopupType.PausePopup, f.TopPopup);
            Assert.True(f.Popups.GetPopup(PopupType.PausePopup).isShown);

            f.PressBack();
            f.Wait(1f);
            Assert.Null(f.TopPopup);
            Assert.Equal(SceneType.InGameScene, f.Scenes.currSceneType);
        }

        [Fact]
        public void BackKey_OnResult_GoesHome()
        {
            var f = SceneFixture.Launch();
            f.Play();
            f.EndRound();

            // On the result screen the back key leads to the title, as the home button does.
            f.PressBack();
            f.Until(() => !f.Scenes.IsTransition);
            Assert.Equal(SceneType.TitleScene, f.Scenes.currSceneType);
            Assert.True(f.IsShown(f.Title));
        }

        [Fact]
        public void BackKey_DuringTutorial_DoesNothing()
        {
            var f = SceneFixture.Launch();
            // The back key is ignored in the tutorial round: no popup, same scene, flag still set.
            f.Play(tutorial: true);
            Assert.True(f.Data.isTutorial);

            f.PressBack();
            f.Wait(1f);
            Assert.Null(f.TopPopup);
            Assert.Equal(SceneType.InGameScene, f.Scenes.currSceneType);
            Assert.True(f.Data.isTutorial);
        }

        [Fact]
        public void BackKey_DuringTransition_DoesNothing()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            f.User.isFirstTutorial.val = false;
            // The title fading out for a round: no quit.
            f.Title.OnPressedPlayButton();
            // This press comes right after the play button, while the scene is still the title.
            f.PressBack();
            Assert.Equal(SceneType.TitleScene, f.Scenes.currSceneType);
            // Until gets up to 20 seconds here for the round to come up.
            Assert.True(f.Until(f.TrayReady, 20f));
            Assert.False(QuitAsked);
            Assert.Null(f.TopPopup);

            // The round fading out for the title: no Pause.
            f.PressBack();
            f.Wait(1f);
            ((PausePopup)f.Popups.GetPopup(PopupType.PausePopup)).OnPressedPausePopupButton("GoHome");
            f.Until(() => f.TopPopup == null);
            Assert.Equal(SceneType.InGameScene, f.Scenes.currSceneType);
            // This press lands during the fade to the title and must not open Pause.
            f.PressBack();
            f.Until(() => !f.Scenes.IsTransition);
            Assert.Null(f.TopPopup);
            Assert.True(f.IsShown(f.Title));

            f.Play();
            f.EndRound();
            f.Result.OnPressedHomeButton();
            // Past the result's fade-out: the title is coming in.
            f.Until(() => f.Scenes.currSceneType == SceneType.TitleScene);
            Assert.True(f.Scenes.IsTransition);

            f.PressBack();
            f.Until(() => !f.Scenes.IsTransition);
            Assert.False(QuitAsked);
            Assert.Null(f.TopPopup);
            Assert.True(f.IsShown(f.Title));
        }
    }
}
