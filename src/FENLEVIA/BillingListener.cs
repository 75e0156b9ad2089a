/*
 * Turns a finished purchase into game effects: a coin pack raises OnBuyedCoin with a pack index,
 * and the ad-removal purchase is saved to the user cache and hides the banner.
 */
using FENLEVIA.Base;
using FENLEVIA.Util;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace FENLEVIA
{
	public class BillingListener : MonoBehaviour
	{
		public Action<int> OnBuyedCoin = null;
		public Action OnBuyedRemoveAd = null;
		public Action RestoreAction = null;

        public void OnBuyed(ProductType pt, string pID)
        {
			switch (pt)
			{
				case ProductType.Consumable:
					if (pID.IndexOf("coin") >= 0)
					{
						// The index is the ID's last character minus one, so "coin_3" gives 2;
						// only one final digit is read.
						OnBuyedCoin?.Invoke(int.Parse(pID[pID.Length - 1].ToString()) - 1);
					}
					break;
				case ProductType.NonConsumable:
					if (pID.IndexOf("remove_ad") >= 0)
					{
						 GameDataManager2.userInfo_Cache.isRemoveAd.val = true;
						 Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);
						 Singleton<AdManager>.Instance.ShowBanner(false);
						
						OnBuyedRemoveAd?.Invoke();
					}
					break;
				default:
					break;
			}
		}
	}
}
