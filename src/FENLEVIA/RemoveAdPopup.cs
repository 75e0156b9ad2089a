/*
 * Shows the price of the non-consumable product found by the "remove_ad" keyword and starts its
 * purchase from a button. Init asks the billing singleton for the matching ids and prices. Only
 * when both lookups return non-null does it keep the first id, show the first price and set
 * isLoaded, which OnPressedRemoveAd checks before calling BuyItem.
 */
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using FENLEVIA.Logic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using I2.Loc;

namespace FENLEVIA
{
    public class RemoveAdPopup : PopupBase
    {
        [SerializeField] private Text priceText;
        [SerializeField] private Localize priceLocalize;

        /// <summary>
        /// Set only by Init. While it is false, the billing lookup has failed, the label reads
        /// "unknown" and pressing the buy button does nothing.
        /// </summary>
        private bool isLoaded;
        private string removeAdProductId;

        public override void PreInit()
        {
            base.PreInit();
            priceLocalize.SecondaryTerm = "ExtraBoldText";
        }

        public override void Init()
        {
            base.Init();

            var ids = Singleton<BillingManager2>.Instance.GetProductIdsByKeywords(ProductType.NonConsumable, "remove_ad");
            var priceString = Singleton<BillingManager2>.Instance.GetPriceByKeyword(ProductType.NonConsumable, "remove_ad");

            if (ids != null && priceString != null)
            {
                // Only index 0 of each returned list is used, so the first matching product is the
                // one shown and bought.
                removeAdProductId = ids[0];
                priceText.text = priceString[0];
                isLoaded = true;
            }
            else
            {
                priceText.text = "unknown";
                isLoaded = false;
            }
        }

        public void OnPressedRemoveAd()
        {
            if (!isLoaded)
                return;

            Singleton<BillingManager2>.Instance.BuyItem(removeAdProductId, ProductType.NonConsumable);
        }

        private void OnBuyedRemoveAd()
        {
            if (!isShown)
                return;

            Singleton<PopupManager>.Instance.PopHidePopup();
        }
    }
}
