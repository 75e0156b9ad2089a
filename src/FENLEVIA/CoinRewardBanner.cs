/*
 * Result banner that offers a rewarded video for coins. Its label shows the configured ad reward,
 * and it is shown only while the coin-reward video is ready. Pressing it plays that video and
 * switches to the in-game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using FENLEVIA.Util;

namespace FENLEVIA
{
    public class CoinRewardBanner : ResultBannerBase
    {
        [SerializeField] private Text _coinText;
        
        public override void PreInit()
        {
            base.PreInit();

            // The label is set once at pre-init, so a changed adReward only shows after the next
            // PreInit.
            _coinText.text = "+" + SdbInstance<CommonSetting>.Get().adReward;
        }
        
        public override void ShowResultBanner(Vector2 showLocalPosition, float delay)
        {
            base.ShowResultBanner(showLocalPosition, delay);
        }

        public override bool IsCanShow()
        {
            return Singleton<AdManager>.Instance.IsRewardedVideoReady(RewardPlacement.CoinReward);
        }

        public override void OnPressedBanner()
        {
            Singleton<AdManager>.Instance.ShowRewradVideo(RewardPlacement.CoinReward);
            Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.InGameScene);
        }
    }
}
