/*
 * Title screen. PreInit takes the remove-ads product ID from the billing manager and listens for
 * its purchase. ShowWill refreshes the day/night image, the remove-ads button, the best score and
 * the logo animation, then hides the banner. ShowDone enables the play button and shows the daily
 * reward popup at most once per day-of-year value. Button handlers route to popups, ranking, skin
 * switching, billing and scene changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Base;
using FENLEVIA.UI;
using FENLEVIA.Util;

namespace FENLEVIA.Scene
{

	public class TitleScene : SceneBase
	{
		[SerializeField] PlayButton playButton;
		
		[SerializeField] Image _dayNightImage;
		[SerializeField] Sprite daySprite;
		[SerializeField] Sprite nightSprite;

		[SerializeField] private GameObject _removeAdsButton;

		[SerializeField] private Transform _logoTrs;

		[SerializeField] private Animator _logoAnim;
		
		
		public ScoreCell bestCell;

		private string removeAdsId;

		
		public override void PreInit()
		{
			base.PreInit();
			
			bestCell.PreInit();

			// Takes the first non-consumable ID containing 'remove_ad'. At least one configured ID
			// must match, or indexing the empty result throws.
			removeAdsId = BillingManager2.Instance.GetProductIdsByKeywords(UnityEngine.Purchasing.ProductType.NonConsumable, "remove_ad")[0];
			
			// Subscribed once per PreInit; OnBuyedRemoveAd hides the button as soon as the
			// purchase is reported.
			BillingManager2.Instance.billingListener.OnBuyedRemoveAd += this.OnBuyedRemoveAd;
		}
		
		// 등장 전
		public override IEnumerator ShowWill()
		{
			SetDayNightImage();

			UserInfo userInfo = GameDataManager2.userInfo_Cache;
			
			_removeAdsButton.SetActive(!userInfo.isRemoveAd.val);

			bestCell.InitScoreCell(userInfo.highScore.val);
			
			_logoTrs.rotation = Quaternion.identity;
			_logoAnim.enabled = true;
			// Restarts the logo animation from normalized time 0 after the rotation reset, so each
			// visit plays it in full.
			_logoAnim.Play("LogoAnimation", -1, 0);

			yield return base.ShowWill();

			AdManager.Instance.isShowBannerDuringBackground = false;
			AdManager.Instance.ShowBanner(false);
		}

		// 등장 완료
		public override void ShowDone()
		{
			base.ShowDone();
			
			playButton.Init();
			
			CheckAndShowDailyPopup();
		}
		
		private void CheckAndShowDailyPopup()
		{
			// Compares day-of-year numbers only. A stored 45 and today's 46 saves 46 and shows the
			// popup; a second visit on day 46 returns early.
			int oldDayOfYear = GameDataManager2.userInfo_Cache.lastDailyPopupDayOfYear.val;
			int newDayOfYear = System.DateTime.Now.DayOfYear;
			
			Debug.Log("OLD DAY OF YEAR: " + oldDayOfYear + ", NEW DAY OF YEAR : " + newDayOfYear);
			if (oldDayOfYear == newDayOfYear)
			{
				return;
			}
			
			// The day is saved before the popup opens, so it counts as shown even if the player
			// leaves without claiming.
			GameDataManager2.userInfo_Cache.lastDailyPopupDayOfYear.val = newDayOfYear;
			GameDataManager2.Instance.SaveCache(DataType.UserInfo);

			PopupManager.Instance.ShowPopup(PopupType.DailyRewardPopup);
		} 
		
		public override void DismissDone()
		{
			base.DismissDone();
			
			_logoAnim.enabled = false;
		}

		public void OnPressedPlayButton()
		{	
			playButton.OnPressedPlayButton();
			GameSceneManager.Instance.ChangeScene(SceneType.InGameScene);
		}
		
		public void OnPressedBottomButtons(string buttonStr)
		{
			// buttonStr must be an exact TitleBottomButtonType name, because Enum.Parse is
			// case-sensitive and throws on anything else.
			TitleBottomButtonType type = (TitleBottomButtonType) System.Enum.Parse(typeof(TitleBottomButtonType), buttonStr);
			switch (type)
			{
				case TitleBottomButtonType.Shop:
					PopupManager.Instance.ShowPopup(PopupType.ShopPopup);
					break;
				case TitleBottomButtonType.Ranking:
					GameServiceManager.Instance.ShowHighScoreRanking();
					break;
				case TitleBottomButtonType.Setting:
					PopupManager.Instance.ShowPopup(PopupType.SettingPopup);
					break;
				case TitleBottomButtonType.Skin:
					// Toggles the day/night mode, then refreshes the image to match.
					SkinManager.Instance.ChangeDayAndNight();
					SetDayNightImage();
					break;
				default:
					break;
			}
		}
		
		public void OnPressedRemoveAdsButton()
		{
			BillingManager2.Instance.BuyItem(removeAdsId, UnityEngine.Purchasing.ProductType.NonConsumable);
		}

		public override void OnPressedBackKey()
		{
			// Back on the title screen quits the application.
			Application.Quit();
		}
		
		private void SetDayNightImage()
		{
			if (SkinManager.Instance.CurrUiSkinType == Sdb.UISkinType.Day)
			{
				_dayNightImage.sprite = daySprite;
			}
			else
			{
				_dayNightImage.sprite = nightSprite;
			}
		}

		private void OnBuyedRemoveAd()
		{
			_removeAdsButton.SetActive(false);
		}
	}
}
