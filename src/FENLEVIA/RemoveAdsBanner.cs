/*
 * Result banner for buying ad removal. Pressing it buys the first non-consumable product whose id
 * matches "remove", and a remove-ad purchase event hides it. IsCanShow returns false, so the
 * result area never selects it.
 */
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using FENLEVIA.UI;
using FENLEVIA.Util;

namespace FENLEVIA
{
    public class RemoveAdsBanner : ResultBannerBase
    {
        public override void PreInit()
        {
            base.PreInit();
            
            Singleton<BillingManager2>.Instance.billingListener.OnBuyedRemoveAd += OnBuyedRemoveAd;
        }

        public override void ShowResultBanner(Vector2 showLocalPosition, float delay)
        {
            base.ShowResultBanner(showLocalPosition, delay);
        }

        public override bool IsCanShow()
        {
            //광고 제거
            return false;
        }

        public override void OnPressedBanner()
        {
            var removeAdProduct =
                Singleton<BillingManager2>.Instance.GetProductIdsByKeywords(ProductType.NonConsumable, "remove");
            // Takes index 0, so at least one matching product id must exist.
            Singleton<BillingManager2>.Instance.BuyItem(removeAdProduct[0],ProductType.NonConsumable);
        }
        
        public void OnBuyedRemoveAd()
        {
            SetActiveCanvasGroup(false, 0f);
        }
    }
}
