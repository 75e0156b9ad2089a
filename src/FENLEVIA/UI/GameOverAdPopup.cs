/*
 * Revive offer shown when a game ends: the player can watch a rewarded video, pay reviveCost
 * coins, or decline. Both revive paths end in ResponePopup(true), which hides the popup and calls
 * OnReviveBoard. Declining, or pressing the back key, calls ResponePopup(false) and OnGameOver.
 * The completion and availability events are subscribed in PreInit, while the not-completed event
 * is added in Init and removed in Release.
 */
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class GameOverAdPopup : PopupBase
    {
        [SerializeField] private Button adButton;
        [SerializeField] private Image adButtonBG;
        [SerializeField] private Color adButtonColor;
        [SerializeField] private Text buyButtonStarCostText;
        [SerializeField] private DOTweenAnimation adButtonAni;
        [SerializeField] private DOTweenAnimation coinButtonAni;

        private Color disableButtonColor;
        private Color disableTextColor;
        /// <summary>
        /// Mirrors adButton.interactable. OnPressedShowAdButton and SetDotweenAnis read it to
        /// decide which button is live and which one to highlight.
        /// </summary>
        private bool isEnableAdButton;

        private int reviveCost;

        public override void PreInit()
        {
            base.PreInit();

            if (Singleton<AdManager>.Instance.adListener != null)
            {
                Singleton<AdManager>.Instance.adListener.OnContinueReward += OnCompleteShowAdButton;
                Singleton<AdManager>.Instance.adListener.OnChangedRewardAvailablity += OnChangedRewardAvailablity;
            }

            reviveCost = SdbInstance<CommonSetting>.Get().reviveCoinCost;
            disableButtonColor = SdbInstance<CommonSetting>.Get().adDisableButtonColor;
            disableTextColor = SdbInstance<CommonSetting>.Get().adDisableTextColor;

            buyButtonStarCostText.text = reviveCost.ToString();
        }

        public override void Init()
        {
            base.Init();

            if (Singleton<AdManager>.Instance.adListener != null)
            {
                Singleton<AdManager>.Instance.adListener.OnNotCompletedContinueReward += OnNotCompletedShowAd;
            }

            // The initial state is read straight from the IronSource agent; later changes arrive
            // through OnChangedRewardAvailablity.
            SetButtons(IronSource.Agent.isRewardedVideoAvailable());
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.RevivePopup);
        }

        public override void Release()
        {
            base.Release();

            if (Singleton<AdManager>.Instance.adListener != null)
            {
                Singleton<AdManager>.Instance.adListener.OnNotCompletedContinueReward -= OnNotCompletedShowAd;
            }
            SetDotweenAnis(false);
        }

        public override void OnPressedBackKey()
        {
            if (!isShown)
                return;

            ResponePopup(false);
        }

        public void OnPressedGameOverClose()
        {
            if (!isShown)
                return;

            ResponePopup(false);
        }

        public void OnPressedShowAdButton()
        {
            if (!isShown)
                return;

            if (!isEnableAdButton)
                return;

            Singleton<AdManager>.Instance.ShowRewradVideo(RewardPlacement.ContinueReward);
        }

        /// <summary>
        /// Raised by the ad listener when the continue video finishes; unlike the button handlers,
        /// it does not check isShown.
        /// </summary>
        public void OnCompleteShowAdButton()
        {
            ResponePopup(true);
        }

        public void OnChangedRewardAvailablity(bool enable)
        {
            // Availability events are dropped while isInit is false.
            if (!isInit)
                return;

            SetButtons(enable);
        }

        /// <summary>
        /// An unfinished video turns the ad button off until the next availability change, which
        /// moves the highlight to the coin button.
        /// </summary>
        public void OnNotCompletedShowAd()
        {
            SetButtons(false);
        }

        public void OnPressedCoinButton()
        {
            if (!isShown)
                return;

            int playerCoin = GameDataManager2.userInfo_Cache.coin.val;

            // Without enough coins, the shop-lack popup opens and this popup stays up. With a cost
            // of 100, a balance of 80 opens the shop, while a balance of 150 leaves 50.
            if (playerCoin < reviveCost)
            {
                Singleton<PopupManager>.Instance.ShowPopup(PopupType.ShopLackPopup);
                return;
            }

            int remainCoin = playerCoin - reviveCost;

            // The coin display counts to the new balance over 0.5 s; the cached value is then
            // changed and saved.
            Singleton<GameSceneManager>.Instance.GetCurrSceneCoinArea().ChangeGoodsValue(remainCoin, GoodsChangeType.CountUp, 0.5f);

            GameDataManager2.userInfo_Cache.coin.val = remainCoin;
            Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);

            ResponePopup(true);
        }

        private void SetButtonColors(bool enable)
        {
            bool actualEnable = enable;

            // A true availability can still be turned off by the placement cap, but false is never
            // turned into true.
            if(enable)
            {
                actualEnable = !Singleton<AdManager>.Instance.IsCapped(RewardPlacement.ContinueReward);
            }

            if(actualEnable)
            {
                adButtonBG.color = adButtonColor;
                isEnableAdButton = true;
            }
            else
            {
                adButtonBG.color = disableButtonColor;
                isEnableAdButton = false;
            }
            adButton.interactable = actualEnable;
        }

        private void SetButtons(bool enable)
        {
            SetButtonColors(enable);
            SetDotweenAnis(true);

        }

        private void ResponePopup(bool isRevive)
        {
            // Records that the revive prompt was answered before the popup is hidden and the board
            // either revives or ends.
            InGameData.Instance.isReviveRespone = true;
            Singleton<PopupManager>.Instance.PopHidePopup();

            if (isRevive)
            {
                Singleton<InGameController>.Instance.OnReviveBoard();
            }
            else
            {
                Singleton<InGameController>.Instance.OnGameOver(false, true);
            }
        }

        private void SetDotweenAnis(bool enable)
        {
            // Both tweens are rewound first, so at most one highlight plays; passing false leaves
            // both stopped.
            adButtonAni.DORewind();
            coinButtonAni.DORewind();

            if (enable)
            {
                Debug.Log("[JD] isENABLE AD BUTTON :" + isEnableAdButton);
                if (isEnableAdButton)
                {
                    adButtonAni.DORestart(false);
                }
                else
                {
                    coinButtonAni.DORestart(false);
                }
            }
        }
    }
}
