/*
 * Popup offering extra coins for watching a rewarded video. PreInit fills both labels once from
 * the CommonSetting table's adReward and eventAdRewardMultiple. The ad button closes the popup
 * first and then asks AdManager to play the CoinRewardx2 placement.
 */
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class CoinEventAdPopup : PopupBase
    {
        [SerializeField] private Text rewardMultiple;
        [SerializeField] private Text rewardCost;

        public override void PreInit()
        {
            base.PreInit();

            CommonSetting setting = SdbInstance<CommonSetting>.Get();
            rewardCost.text = "Coin " + setting.adReward;
            rewardMultiple.text = "x<size=70>" + setting.eventAdRewardMultiple + "</size>";
        }

        public override void Init()
        {
            base.Init();
        }

        public void OnPressedAdButton()
        {
            OnPressedCloseButton();
            Singleton<AdManager>.Instance.ShowRewradVideo(RewardPlacement.CoinRewardx2);
        }
    }
}
