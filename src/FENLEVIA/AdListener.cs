/*
 * Grants rewards once a rewarded video finishes, chosen by the placement it was shown for. Coin
 * placements add coins to the cached user info, save it, and animate the current scene's coin
 * display up to the new total. Other objects subscribe to the public delegates to react to a
 * reward.
 */
using System;
using FENLEVIA.Sdb;
using UnityEngine;
using FENLEVIA.UI;
using FENLEVIA.Util;

namespace FENLEVIA
{
    public class AdListener
    {
        public Action OnRewardCoin;
        public Action<bool> OnChangedRewardAvailablity;
        public Action OnContinueReward;
        public Action OnNotCompletedContinueReward;        

        /// <summary>
        /// Read once in the constructor from SdbInstance; supplies the coin amount and the event
        /// multiplier used below.
        /// </summary>
        readonly CommonSetting commonSetting;

        public AdListener()
        {
            commonSetting = SdbInstance<CommonSetting>.Get();
        }

        public void OnShowDoneRewardVideo(RewardPlacement rewardPlacement)
        {


            switch (rewardPlacement)
            {
                case RewardPlacement.CoinReward:

                    // The new total is computed once and reused for both the stored value and the
                    // display, so the animation targets exactly what was saved.
                    var newCoin = GameDataManager2.userInfo_Cache.coin.val + commonSetting.adReward;
                    GameDataManager2.userInfo_Cache.coin.val = newCoin;
                    Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);

                    // Counts the on-screen coin value up to the new total over 0.5 seconds.
                    Singleton<GameSceneManager>.Instance.GetCurrSceneCoinArea().ChangeGoodsValue(newCoin, GoodsChangeType.CountUp, 0.5f);

                    if (OnRewardCoin != null)
                    {                        
                        OnRewardCoin();
                    }
                    break;
                // Grants nothing itself; only the OnContinueReward subscriber acts on this
                // placement.
                case RewardPlacement.ContinueReward:
                    if (OnContinueReward != null)
                    {
                        OnContinueReward();
                    }
                    break;
                case RewardPlacement.CoinRewardx2:
                    // Example: coin 100, adReward 50, eventAdRewardMultiple 2 gives 100 + 50 * 2 =
                    // 200.
                    var newCoin2 = GameDataManager2.userInfo_Cache.coin.val + commonSetting.adReward* commonSetting.eventAdRewardMultiple;
                    GameDataManager2.userInfo_Cache.coin.val = newCoin2;
                    Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);

                    // Unlike the single coin reward, this case does not invoke OnRewardCoin.
                    Singleton<GameSceneManager>.Instance.GetCurrSceneCoinArea().ChangeGoodsValue(newCoin2, GoodsChangeType.CountUp, 0.5f);

                    break;
                default: break;
            }
        }

        

    }
}
