/*
 * Drives the title screen and the meta popups through SceneFixture. Each test launches the game,
 * presses buttons by calling their handlers directly and moves time on with Wait or Until. It then
 * checks both the live objects and the JSON that was written to PlayerPrefs. The helpers above the
 * tests read saved records back, write the user cache, and open a popup only after checking that
 * it reached the top of the stack. Relaunch returns a new fixture, so the tests reassign f and
 * look up scene objects again after it.
 */
using System;
using System.Linq;
using FENLEVIA;
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Scene;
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
    /// <summary>The title and the meta screens: daily reward, shop, settings, pause and the result screen.</summary>
    public class MetaScreenTests
    {
        /// <summary>
        /// Reward and pack amounts come from this record, so the expected coin counts follow its
        /// values and not numbers written into the tests.
        /// </summary>
        static CommonSetting Setting => SdbInstance<CommonSetting>.Get();

        /// <summary>
        /// The key is the enum member's name and the value is a JSON string. Asserting on this, not
        /// on f.User, proves that a change reached storage.
        /// </summary>
        static T Saved<T>(DataType key)
        {
            return FastJson.Deserialize<T>(PlayerPrefs.GetString(key.ToString()));
        }

        /// <summary>
        /// Writes the cached UserInfo so that a later Relaunch starts from values the test set
        /// directly on f.User.
        /// </summary>
        static void SaveUser()
        {
            GameDataManager2.Instance.SaveCache(DataType.UserInfo);
        }

        static string CoinText(SceneBase scene)
        {
            return Get<Text>(scene.coinArea, "coinText").text;
        }

        /// <summary>
        /// The press runs first, then the popup is fetched by type. Until returns false if the
        /// popup never shows or never gets on top, so the assert fails here rather than at a later
        /// button press. The extra half second lets the opening finish.
        /// </summary>
        static T Open<T>(SceneFixture f, PopupType type, Action press) where T : PopupBase
        {
            press();
            var popup = (T)f.Popups.GetPopup(type);
            Assert.True(f.Until(() => popup.isShown && f.TopPopup == type));
            f.Wait(0.5f);
            return popup;
        }

        static ShopCell Cell(ShopPopup shop, string id)
        {
            // SingleOrDefault gives null once a product's cell is gone, as after remove_ad is
            // bought. It throws if two cells share an id.
            return shop.GetComponentsInChildren<ShopCell>().SingleOrDefault(c => Get<string>(c, "productID") == id);
        }

        static bool LoadingShown(SceneFixture f)
        {
            // This is how a purchase in progress shows.
            return Get<PopupBase>(f.Popups, "loadingPopup").isShown;
        }

        static bool EmptyBoard(SaveBlockData[,] board)
        {
            // Cast flattens the 2D array, so this is true only if every cell has no block; an
            // empty array also counts as empty.
            return board.Cast<SaveBlockData>().All(c => c.onBlockType == OnBlockType.None);
        }

        [Fact]
        public void Title_ShowsBest_SkinTogglesDayNight_ButtonsOpenPopupsAndRanking_RemoveAdsHidesButton()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            var dayNight = Get<Image>(f.Title, "_dayNightImage");
            var skins = SdbInstance<UISkinData>.Get().uiSkins;
            Assert.Equal("Day", dayNight.sprite.name);

            // Launch shows Day, so the first press gives Night and the second returns to Day. The
            // loop checks both directions and ends on Day, which the copied label below relies on.
            foreach (var skin in new[] { UISkinType.Night, UISkinType.Day })
            {
                f.Title.OnPressedBottomButtons("Skin");
                f.Wait(0.5f);
                Assert.Equal(skin.ToString(), dayNight.sprite.name);
                // Exactly two skin objects exist at this point. The label is built after the loop
                // so that it does not change this count.
                var objects = UnityEngine.Object.FindObjectsOfType<SkinObject>();
                Assert.Equal(2, objects.Length);
                Assert.All(objects, s => Assert.True(skins[skin].skinDic[s.skinType] == s.GetComponent<Graphic>().color));
                Assert.Equal(skin, Saved<UserInfo>(DataType.UserInfo).uiSkinType.val);
            }
            // A skin object that loads later, with a popup or a scene, takes the current skin at once.
            var label = new GameObject("Label").AddComponent<Text>().gameObject.AddComponent<SkinObject>();
            label.skinType = UISkinObjectType.Text;
            var copy = UnityEngine.Object.Instantiate(label, f.Title.transform, false);
            Assert.True(skins[UISkinType.Day].skinDic[UISkinObjectType.Text] == copy.GetComponent<Graphic>().color);

            Open<ShopPopup>(f, PopupType.ShopPopup, () => f.Title.OnPressedBottomButtons("Shop"));
            f.CloseAllPopups();
            Open<SettingPopup>(f, PopupType.SettingPopup, () => f.Title.OnPressedBottomButtons("Setting"));
            f.CloseAllPopups();
            f.Title.OnPressedBottomButtons("Ranking");
            Assert.Equal(new[] { "high_score" }, NPBinding.GameServices.ShownLeaderboards);

            var removeAds = Get<GameObject>(f.Title, "_removeAdsButton");
            Assert.True(removeAds.activeSelf);
            // Without this mark a purchase ends unpaid and grants nothing, as the shop test shows,
            // so the button would stay.
            StandInStore.MarkNextPurchasePaid("remove_ad");
            f.Title.OnPressedRemoveAdsButton();
            f.Wait(0.5f);
            Assert.False(removeAds.activeSelf);

            // The score is set directly and then saved, so the relaunched title must read 1234
            // from storage. The hidden remove-ads button must also survive the relaunch.
            f.User.highScore.val = 1234;
            SaveUser();
            f = f.Relaunch();
            Assert.Equal("1234", Get<Text>(f.Title.bestCell, "scoreText").text);
            Assert.False(Get<GameObject>(f.Title, "_removeAdsButton").activeSelf);
        }

        [Fact]
        public void DailyReward_NextDay_GrantsNextDayCountsCoinsUpAndSaves_NotAgainSameDay()
        {
            var f = SceneFixture.Launch();
            // A last popup day of yesterday makes this launch a new day for the daily reward.
            f.User.lastDailyPopupDayOfYear.val = DateTime.Now.DayOfYear - 1;
            // Progress 2 means two days were claimed, so the reward is dailyRewards[2], the third
            // entry. For example, 100 coins and a reward of 30 give a total of 130.
            f.User.dailyRewardProgress.val = 2;
            SaveUser();
            int coins = f.User.coin.val, total = coins + Setting.dailyRewards[2];

            f = f.Relaunch();
            Assert.Equal(PopupType.DailyRewardPopup, f.TopPopup);
            // Right after the relaunch the coin text has not reached the total; it gets there
            // within one second.
            Assert.NotEqual(total.ToString(), CoinText(f.Title));
            f.Wait(1f);
            Assert.Equal(total.ToString(), CoinText(f.Title));
            Assert.Equal(total, f.User.coin.val);
            var cells = f.Popups.GetPopup(PopupType.DailyRewardPopup).GetComponentsInChildren<DailyCheckCell>();
            // Days 1 to 3 are marked as claimed.
            Assert.Equal(new[] { true, true, true, false, false, false, false }, cells.Select(c => Get<Image>(c, "markImage").enabled));
            var saved = Saved<UserInfo>(DataType.UserInfo);
            Assert.Equal(3, saved.dailyRewardProgress.val);
            Assert.Equal(total, saved.coin.val);
            Assert.Equal(DateTime.Now.DayOfYear, saved.lastDailyPopupDayOfYear.val);

            // Leaving for play and coming back on the same day must show no popup and add no
            // coins.
            f.Play();
            f.Scenes.ChangeScene(SceneType.TitleScene);
            f.Until(() => !f.Scenes.IsTransition);
            f.Wait(1f);
            Assert.True(f.IsShown(f.Title));
            Assert.Null(f.TopPopup);
            Assert.Equal(total, f.User.coin.val);
        }

        [Fact]
        public void DailyReward_AfterLastDay_WrapsToDayOne()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            // Each pair is the stored progress and the day expected after the claim. 6 claims day
            // 7 with dailyRewards[6], and 7 wraps to day 1 with dailyRewards[0], leaving only the
            // first mark lit.
            foreach (var (stored, day) in new[] { (6, 7), (7, 1) })
            {
                f.User.dailyRewardProgress.val = stored;
                int coins = f.User.coin.val;
                var daily = Open<DailyRewardPopup>(f, PopupType.DailyRewardPopup, () => f.Popups.ShowPopup(PopupType.DailyRewardPopup));
                Assert.Equal(day, f.User.dailyRewardProgress.val);
                Assert.Equal(coins + Setting.dailyRewards[day - 1], f.User.coin.val);
                Assert.Equal(Enumerable.Range(1, 7).Select(d => d <= day), daily.GetComponentsInChildren<DailyCheckCell>().Select(c => Get<Image>(c, "markImage").enabled));
                f.CloseAllPopups();
            }
        }

        [Fact]
        public void Shop_ListsProducts_UnpaidPurchaseAddsNothing_PaidPackAddsItsCoins()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            var shop = Open<ShopPopup>(f, PopupType.ShopPopup, () => f.Title.OnPressedBottomButtons("Shop"));
            Assert.Equal("storeTitle", Get<Localize>(shop, "shopTitleLocal").Term);
            var ids = shop.GetComponentsInChildren<ShopCell>().Select(c => Get<string>(c, "productID"));
            // Both sides are sorted, so the order of the cells on screen does not matter.
            Assert.Equal(SceneFixture.CoinProducts.Append("remove_ad").OrderBy(s => s), ids.OrderBy(s => s));
            Assert.Equal("500 Coins", Get<Text>(Cell(shop, "coin3"), "nameText").text);
            int coins = f.User.coin.val;

            // An unmarked purchase shows the loading popup at once, closes it within half a second
            // and adds no coins.
            Cell(shop, "coin3").OnPressedShopCell();
            Assert.True(LoadingShown(f));
            f.Wait(0.5f);
            Assert.False(LoadingShown(f));
            Assert.Equal(coins, f.User.coin.val);

            StandInStore.MarkNextPurchasePaid("coin3");
            Cell(shop, "coin3").OnPressedShopCell();
            f.Wait(0.5f);
            Assert.False(LoadingShown(f));
            // coin3 maps to coins[2], just as coin1 maps to coins[0] in the billing test.
            Assert.Equal(coins + Setting.coins[2], f.User.coin.val);
            Assert.Equal((coins + Setting.coins[2]).ToString(), CoinText(f.Title));
            Assert.Equal(coins + Setting.coins[2], Saved<UserInfo>(DataType.UserInfo).coin.val);
        }

        [Fact]
        public void PauseShop_PaidRemoveAds_RemovesCellHidesBannerAndTitleButton()
        {
            var f = SceneFixture.Launch();
            f.Play();
            Assert.True(IronSource.Agent.IsBannerShown);
            var pause = Open<PausePopup>(f, PopupType.PausePopup, () => Get<TopArea>(f.Game, "topArea").OnPressedPauseButton());
            var shop = Open<ShopPopup>(f, PopupType.ShopPopup, () => pause.OnPressedPausePopupButton("Shop"));
            // The stack lists the top popup first, so the shop opened from pause sits above it.
            Assert.Equal(new[] { PopupType.ShopPopup, PopupType.PausePopup }, f.Popups.popupStack);

            StandInStore.MarkNextPurchasePaid("remove_ad");
            Cell(shop, "remove_ad").OnPressedShopCell();
            f.Wait(0.5f);
            // After remove_ad is paid its cell is removed, so Cell returns null and the six coin
            // packs remain. The banner and the title's button are hidden even though the title
            // scene is not current.
            Assert.Null(Cell(shop, "remove_ad"));
            Assert.Equal(6, shop.GetComponentsInChildren<ShopCell>().Length);
            Assert.False(IronSource.Agent.IsBannerShown);
            Assert.False(Get<GameObject>(f.Title, "_removeAdsButton").activeSelf);
            Assert.True(Saved<UserInfo>(DataType.UserInfo).isRemoveAd.val);
        }

        [Fact]
        public void ShopLack_FromChangeItem_ShowsLackTitle_FreeCoinVideoAddsAdReward()
        {
            var f = SceneFixture.Launch();
            f.Play();
            // Coins start at zero, so the change button opens the lack variant of the shop. It
            // uses the same ShopPopup class with a different title term.
            f.User.coin.val = 0;
            var shop = Open<ShopPopup>(f, PopupType.ShopLackPopup, () => Get<BottomArea>(f.Game, "bottomArea").OnPressedChangeButton());
            Assert.Equal("lackCoinTitle", Get<Localize>(shop, "shopTitleLocal").Term);
            var free = Get<FreeShopCoinButton>(shop, "_freeShopCoinButton");
            Assert.True(free.GetComponent<Button>().interactable);

            free.OnPressedCoinButton();
            f.Wait(1f);
            // Starting from zero, the free video leaves exactly adReward coins, shown in the
            // in-game coin area and saved.
            Assert.Equal(Setting.adReward, f.User.coin.val);
            Assert.Equal(Setting.adReward.ToString(), CoinText(f.InGame));
            Assert.Equal(Setting.adReward, Saved<UserInfo>(DataType.UserInfo).coin.val);
        }

        [Fact]
        public void Settings_SfxAndBgmToggles_SwitchSoundOffAndOn_KeptAfterRelaunch()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            var setting = Open<SettingPopup>(f, PopupType.SettingPopup, () => f.Title.OnPressedBottomButtons("Setting"));
            Assert.True(Get<Toggle>(setting, "sfxToggle").isOn && Get<Toggle>(setting, "bgmToggle").isOn);
            setting.OnToggleChangedSFX(false);
            setting.OnToggleChangedBGM(false);
            // The effect source records each one-shot it plays. With SFX off, PlayEffect must add
            // nothing to this list.
            var effects = Get<AudioSource>(SoundManager.Instance, "effSource").playedOneShots;
            int played = effects.Count;
            SoundManager.Instance.PlayEffect(EffectSound.ButtonClick);
            Assert.Equal(played, effects.Count);
            Assert.False(Get<AudioSource>(SoundManager.Instance, "bgmSource").isPlaying);

            f = f.Relaunch();
            // Both sources and the effects list are looked up again after Relaunch.
            var bgm = Get<AudioSource>(SoundManager.Instance, "bgmSource");
            effects = Get<AudioSource>(SoundManager.Instance, "effSource").playedOneShots;
            Assert.False(bgm.isPlaying);
            setting = Open<SettingPopup>(f, PopupType.SettingPopup, () => f.Title.OnPressedBottomButtons("Setting"));
            Assert.False(Get<Toggle>(setting, "sfxToggle").isOn || Get<Toggle>(setting, "bgmToggle").isOn);

            played = effects.Count;
            setting.OnToggleChangedSFX(true);
            // Turning SFX back on plays exactly one effect by itself.
            Assert.Equal(played + 1, effects.Count);
            setting.OnToggleChangedBGM(true);
            Assert.True(bgm.isPlaying);
            var sound = Saved<UserInfo>(DataType.UserInfo).userSoundInfo;
            Assert.True(sound.sfxOn && sound.bgmOn);
        }

        [Fact]
        public void Pause_ResumeCloses_ResetStartsSavedNewRound_HomeSavesRoundAndGoesToTitle()
        {
            var f = SceneFixture.Launch();
            f.Play();
            var top = Get<TopArea>(f.Game, "topArea");
            // The shape in slot 0 is placed at cell 0,0, which leaves two shapes in the tray.
            Assert.True(f.Drag(f.Slot(0), 0, 0));
            f.Wait(1f);
            int score = f.Data.Score;

            var pause = Open<PausePopup>(f, PopupType.PausePopup, top.OnPressedPauseButton);
            pause.OnPressedPausePopupButton("Resume");
            f.Wait(0.5f);
            Assert.Null(f.TopPopup);
            Assert.Equal(score, f.Data.Score);
            Assert.Equal(2, f.Tray.Count);

            pause = Open<PausePopup>(f, PopupType.PausePopup, top.OnPressedPauseButton);
            // Reset must also save at once: the saved round has score 0 and an empty board.
            pause.OnPressedPausePopupButton("Reset");
            Assert.True(f.Until(f.TrayReady));
            Assert.Null(f.TopPopup);
            Assert.Equal(0, f.Data.Score);
            Assert.True(EmptyBoard(f.Board.GetSaveBoardData()));
            // A new round refills the tray with three shapes.
            Assert.Equal(3, f.Tray.Count);
            var saved = Saved<GameSituation>(DataType.GameSituation);
            Assert.Equal(0, saved.saveInGameData.currScore);
            Assert.True(EmptyBoard(saved.boardData));

            Assert.True(f.Drag(f.Slot(0), 0, 0));
            f.Wait(1f);
            pause = Open<PausePopup>(f, PopupType.PausePopup, top.OnPressedPauseButton);
            // Going home saves the round in progress: its score, the non-empty board and the two
            // shapes left.
            pause.OnPressedPausePopupButton("GoHome");
            f.Until(() => f.Scenes.currSceneType == SceneType.TitleScene && !f.Scenes.IsTransition);
            Assert.True(f.IsShown(f.Title));
            Assert.Null(f.TopPopup);
            saved = Saved<GameSituation>(DataType.GameSituation);
            Assert.Equal(f.Data.Score, saved.saveInGameData.currScore);
            Assert.False(EmptyBoard(saved.boardData));
            Assert.Equal(2, saved.shapeDataList.Count);
        }

        [Fact]
        public void Result_ShowsScoreAndNewBest_OneCoinVideoBanner_BannerAddsCoinsAndStartsNewRound()
        {
            var f = SceneFixture.Launch();
            f.Play();
            Assert.True(f.Drag(f.Slot(0), 0, 0));
            f.Wait(1f);
            int score = f.Data.Score, coins = f.User.coin.val;
            // One placement from the launch state makes this score the best, so both best texts
            // show it and the particles play.
            f.EndRound();

            Assert.Equal(score.ToString(), Get<Text>(f.Result, "scoreText").text);
            Assert.Equal(score.ToString(), Get<Text>(f.Result, "bestScoreText").text);
            var high = Get<HighScoreSection>(f.Result, "_highScoreGroup");
            Assert.Equal(score.ToString(), Get<Text>(high, "_bestScoreText").text);
            Assert.True(Get<ParticleSystem[]>(high, "_pss")[0].isPlaying);
            f.Wait(1f);
            // Only banners with a visible canvas group count. Exactly one shows, and it is the
            // coin reward banner.
            var shown = f.Result.GetComponentsInChildren<ResultBannerBase>().Where(b => b.GetComponent<CanvasGroup>().alpha > 0).ToArray();
            Assert.IsType<CoinRewardBanner>(Assert.Single(shown));

            f.Result.OnPressedRankingButton();
            Assert.Equal(new[] { "high_score" }, NPBinding.GameServices.ShownLeaderboards);

            // The banner adds adReward and starts a fresh round in the game scene: score 0, empty
            // board, full tray.
            shown[0].OnPressedBanner();
            Assert.True(f.Until(() => f.Scenes.currSceneType == SceneType.InGameScene && f.TrayReady()));
            Assert.Equal(coins + Setting.adReward, f.User.coin.val);
            Assert.Equal(0, f.Data.Score);
            Assert.True(EmptyBoard(f.Board.GetSaveBoardData()));
        }

        [Fact]
        public void Result_ScoreBelowBest_SkipsBestSectionAndKeepsBest()
        {
            var f = SceneFixture.Launch();
            // The best is raised before play so that the round's score stays below it and the best
            // section stays idle.
            f.User.highScore.val = 1000;
            f.Play();
            Assert.True(f.Drag(f.Slot(0), 0, 0));
            f.Wait(1f);
            int score = f.Data.Score;
            f.EndRound();

            Assert.Equal(score.ToString(), Get<Text>(f.Result, "scoreText").text);
            Assert.Equal("1000", Get<Text>(f.Result, "bestScoreText").text);
            var high = Get<HighScoreSection>(f.Result, "_highScoreGroup");
            Assert.NotEqual(score.ToString(), Get<Text>(high, "_bestScoreText").text);
            Assert.False(Get<ParticleSystem[]>(high, "_pss")[0].isPlaying);
        }

        [Fact]
        public void Billing_ProductIdsByKeyword_AndPricesWhenStoreNotInitialised()
        {
            var f = SceneFixture.Launch();
            f.CloseAllPopups();
            var b = BillingManager2.Instance;
            Assert.Equal(SceneFixture.CoinProducts, b.GetProductIdsByKeywords(ProductType.Consumable, "coin"));
            Assert.Equal(new[] { "remove_ad" }, b.GetProductIdsByKeywords(ProductType.NonConsumable, "remove"));
            Assert.Empty(b.GetProductIdsByKeywords(ProductType.NonConsumable, "coin"));
            // A product type with no products gives null, while a type with no matching ids gives
            // an empty list.
            Assert.Null(b.GetProductIdsByKeywords(ProductType.Subscription, "coin"));
            Assert.Equal(6, b.GetPriceByKeyword(ProductType.Consumable, "coin").Length);
            Assert.Equal("unknown", b.GetPriceByIdentifier(ProductType.Consumable, "coin9"));

            // Clearing the store controller makes the store uninitialised. Prices by keyword then
            // give null, and a purchase shows no loading and adds nothing.
            SetStatic(typeof(BillingManager2), "storeController", null);
            Assert.False(b.IsInitialized());
            Assert.Null(b.GetPriceByKeyword(ProductType.Consumable, "coin"));
            Assert.Equal("unknown", b.GetPriceByIdentifier(ProductType.Consumable, "coin1"));
            StandInStore.MarkNextPurchasePaid("coin1");
            int coins = f.User.coin.val;
            b.BuyItem("coin1", ProductType.Consumable);
            Assert.False(LoadingShown(f));
            f.Wait(0.5f);
            Assert.Equal(coins, f.User.coin.val);

            // Opening the shop initialises the store again.
            var shop = Open<ShopPopup>(f, PopupType.ShopPopup, () => f.Title.OnPressedBottomButtons("Shop"));
            Assert.True(b.IsInitialized());
            Cell(shop, "coin1").OnPressedShopCell();
            f.Wait(0.5f);
            // coin1 maps to coins[0].
            Assert.Equal(coins + Setting.coins[0], f.User.coin.val);
        }

        [Fact]
        public void Popups_StackAndQueue_DropDuplicatesAndRequestsDuringTransition_OneDimmingEach()
        {
            var f = SceneFixture.Launch();
            int Dimmed() => f.Popups.GetComponentsInChildren<Dimming>().Count(d => d.GetComponent<CanvasGroup>().alpha > 0);
            // At launch the daily reward popup is on top.
            Assert.Equal(PopupType.DailyRewardPopup, f.TopPopup);

            // While the daily popup shows, the request passed with true waits in the queue. A
            // second request for the daily popup, which is already shown, is dropped.
            f.Popups.ShowPopup(PopupType.SettingPopup, true);
            f.Popups.ShowPopup(PopupType.DailyRewardPopup);
            Assert.Single(f.Popups.popupStack);
            Assert.Single(f.Popups.popupQueue);

            // Hiding the top popup lets the queued settings popup show.
            f.Popups.PopHidePopup();
            f.Wait(1f);
            Assert.Equal(PopupType.SettingPopup, f.TopPopup);
            Assert.Single(f.Popups.popupStack);
            Assert.Empty(f.Popups.popupQueue);
            Assert.Equal(1, Dimmed());

            f.Popups.ShowPopup(PopupType.ShopPopup);
            // Shop is stacked above Settings. Pause, requested while the shop is still opening, is
            // dropped. Each shown popup gets its own dimming.
            f.Popups.ShowPopup(PopupType.PausePopup);
            f.Wait(1f);
            Assert.Equal(new[] { PopupType.ShopPopup, PopupType.SettingPopup }, f.Popups.popupStack);
            Assert.Equal(2, Dimmed());

            f.CloseAllPopups();
            // With nothing open, the queued request shows at once.
            f.Popups.ShowPopup(PopupType.SettingPopup, true);
            Assert.Equal(PopupType.SettingPopup, f.TopPopup);
            f.CloseAllPopups();
            f.Wait(1f);
            Assert.Equal(0, Dimmed());
        }
    }
}
