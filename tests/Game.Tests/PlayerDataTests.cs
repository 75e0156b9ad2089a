/*
 * Checks how GameDataManager2 keeps UserInfo and AdInfo in PlayerPrefs across launches. A first
 * launch writes the CommonSetting starting values, and a later launch reads the saved ones back.
 * JSON that lacks newer fields is filled with defaults, and CommonSetting.isReset sends a launch
 * back to first-launch state. Each Launch call runs InitGameDataManager2 again, so it reads
 * whatever PlayerPrefs hold at that moment.
 */
using FENLEVIA;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Player data kept in PlayerPrefs by GameDataManager2: first launch, relaunch, older saves, reset.
    /// </summary>
    public class PlayerDataTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so ResetAll runs before every test in this
        /// class.
        /// </summary>
        public PlayerDataTests()
        {
            EngineHost.ResetAll();
        }

        static GameDataManager2 Launch()
        {
            var manager = Singleton<GameDataManager2>.Instance;
            manager.InitGameDataManager2();
            return manager;
        }

        [Fact]
        public void FirstLaunchSavesDefaultsAndRelaunchLoadsSavedCoins()
        {
            var setting = SdbInstance<CommonSetting>.Get();
            var manager = Launch();

            Assert.True(manager.IsFirstAccess);
            // Reads the stored JSON, not the cache, so the defaults must already have been written
            // to PlayerPrefs on first launch.
            UserInfo saved = FastJson.Deserialize<UserInfo>(PlayerPrefs.GetString("UserInfo"));
            Assert.Equal(setting.beginCoin, saved.coin.val);
            Assert.Equal(setting.beginStar, saved.star.val);
            Assert.True(saved.userSoundInfo.bgmOn && saved.userSoundInfo.sfxOn);
            Assert.Equal(UISkinType.Day, saved.uiSkinType.val);
            Assert.True(PlayerPrefs.HasKey("AdInfo"));

            GameDataManager2.userInfo_Cache.coin.val = setting.beginCoin + 250;
            manager.SaveCache(DataType.UserInfo);

            // The second launch must find the extra 250 coins through PlayerPrefs and report
            // IsFirstAccess false.
            EngineHost.ReloadPlayerPrefs();
            manager = Launch();

            Assert.False(manager.IsFirstAccess);
            Assert.Equal(setting.beginCoin + 250, GameDataManager2.userInfo_Cache.coin.val);
        }

        [Fact]
        public void OlderSaveLackingFieldsLoadsTheirDefaults()
        {
            // Only coin and highScore are present, as in an older save; every other value asserted
            // below has to come from defaults, e.g. -1 for lastDailyPopupDayOfYear.
            PlayerPrefs.SetString("UserInfo", "{\"coin\":{\"val\":777},\"highScore\":{\"val\":42}}");
            PlayerPrefs.SetString("AdInfo", "{\"gameEndCount\":{\"val\":3}}");

            var manager = Launch();

            UserInfo info = GameDataManager2.userInfo_Cache;
            Assert.False(manager.IsFirstAccess);
            Assert.Equal(777, info.coin.val);
            Assert.Equal(42, info.highScore.val);
            Assert.True(info.isFirstTutorial.val);
            Assert.Equal(-1, info.lastDailyPopupDayOfYear.val);
            Assert.NotNull(info.unblockIdList);
            Assert.True(info.userSoundInfo.sfxOn);
            Assert.Equal(3, GameDataManager2.adInfo_Cache.gameEndCount.val);
            Assert.NotNull(GameDataManager2.adInfo_Cache.outDateTime);
        }

        [Fact]
        public void IsResetWipesSavedDataAtStart()
        {
            var setting = SdbInstance<CommonSetting>.Get();
            var manager = Launch();
            GameDataManager2.userInfo_Cache.coin.val = 9999;
            manager.SaveCache(DataType.UserInfo);

            // Set on the shared CommonSetting after 9999 coins were saved, so the next launch must
            // drop them and start again at beginCoin.
            setting.isReset = true;
            manager = Launch();

            Assert.True(manager.IsFirstAccess);
            Assert.Equal(setting.beginCoin, GameDataManager2.userInfo_Cache.coin.val);
        }
    }
}
