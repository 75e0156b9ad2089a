/*
 * Button for watching a rewarded video to get free coins. It is enabled only while a video is
 * available and the CoinReward placement is not capped. PreInit subscribes to the ad listener's
 * availability and reward events. Each of those events, as well as PreInit and Init, re-runs
 * SetFreeCoinActive, which sets opacity (1 or 0.4), interactability and the coin animator
 * together.
 */
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class FreeCoinButton : ButtonBase
    {
        [SerializeField] private CanvasGroup buttonGroup;

        /// <summary>
        /// Starts false and changes only through the availability event.
        /// </summary>
        private bool isRewardVideoAvailable;
        private bool freeEnable;

        public override void PreInit()
        {
            base.PreInit();

            // With no listener at PreInit nothing is subscribed, so isRewardVideoAvailable stays
            // false and the button stays disabled.
            if(Singleton<AdManager>.Instance.adListener != null)
            {
                Singleton<AdManager>.Instance.adListener.OnChangedRewardAvailablity += OnChangeRewardVideoAvailablity;
                Singleton<AdManager>.Instance.adListener.OnRewardCoin += OnRewardCoinEvent;
            }

            SetFreeCoinActive();
        }

        public override void Init()
        {
            base.Init();
            SetFreeCoinActive();
        }

        public override void Release()
        {
            base.Release();
            SetCoinAnimator(false);
        }

        public void OnPressedFreeCoinButton()
        {
            if (InGameData.Instance.isTutorial)
                return;

            Singleton<AdManager>.Instance.ShowRewradVideo(RewardPlacement.CoinReward);
        }

        public void OnChangeRewardVideoAvailablity(bool available)
        {
            isRewardVideoAvailable = available;
            SetFreeCoinActive();
        }

        /// <summary>
        /// After a reward, the placement's cap is checked again, so the button can switch off once
        /// the cap has been reached.
        /// </summary>
        public void OnRewardCoinEvent()
        {
            SetFreeCoinActive();
        }

        public void SetFreeCoinActive()
        {
            // Both conditions must hold. The cap is queried from AdManager on every call rather
            // than stored here.
            if (isRewardVideoAvailable && !Singleton<AdManager>.Instance.IsCapped(RewardPlacement.CoinReward))
            {
                freeEnable = true;
            }
            else
            {
                freeEnable = false;
            }
            Debug.Log("---0-------DL: " + freeEnable);
            SetButtonAlpha(freeEnable ? 1 : 0.4f);
            button.interactable = freeEnable;
            SetCoinAnimator(freeEnable);
        }

        private void SetButtonAlpha(float alpha)
        {
            this.buttonGroup.alpha = alpha;
        }


        public void SetCoinAnimator(bool enable)
        {
        }
    }
}
