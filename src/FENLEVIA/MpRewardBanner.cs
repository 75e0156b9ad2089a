/*
 * Result banner that promotes another app and pays a fixed coin reward when pressed. PreInit
 * subscribes to the cross-promotion icon download event, and once icons arrive a random start
 * index is picked. Each showing displays the current icon and then advances the index cyclically.
 * The banner can show only after the saved reset time has passed and icons exist. Pressing it
 * pushes the reset time forward by the pacing minutes, adds coins, saves both caches, switches to
 * the in-game scene and opens the platform store link.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using FENLEVIA.Sdb;
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Scene;
using FENLEVIA.UI;
using FENLEVIA.Util;
using MPGamePackage;

namespace FENLEVIA
{
    public class MPRewardBanner : ResultBannerBase
    {
        [SerializeField] private Text _adFreeReward;
        [SerializeField] private Text _appNameText;
        [SerializeField] private Image _appIconImage;
        [SerializeField] private ResultScene _resultScene;

        /// <summary>
        /// Stays null until the download event fires; IsCanShow treats null as not ready.
        /// </summary>
        private List<BannerIconModel> _bannerIconModelList;
        private BannerIconModel _currIconModel;

        private AdInfo _adInfo;
        private CommonSetting _commonSetting;
        /// <summary>
        /// Index of the icon to show next; it wraps to 0 after the last entry.
        /// </summary>
        private int _currIdx;

        public override void PreInit()
        {
            base.PreInit();

            _commonSetting = SdbInstance<CommonSetting>.Get();
            _adInfo = GameDataManager2.adInfo_Cache;
            Singleton<CrossPromotionManager_new>.Instance.OnDownalodDoneBannerIconAction += OnPrepareMpFreeCoinRes;
        }

        public override bool IsCanShow()
        {
            Debug.Log("ADINFO : " + _adInfo.resetMpCoinTime.val + ", NOW: " + DateTime.Now);

            // Hidden while the reset time is now or later; e.g. a reset 20 minutes ahead gives a
            // +20 minute span, so this returns false.
            if (_adInfo.resetMpCoinTime.val - DateTime.Now >= TimeSpan.Zero)
            {
                return false;
            }
            
            if (_bannerIconModelList == null)
            {
                return false;
            }
            
            return true;
        }
        

        private void OnPrepareMpFreeCoinRes(List<BannerIconModel> bannerIconModelList)
        {
            _bannerIconModelList = bannerIconModelList;
            // Random.Range with int bounds excludes the max, so the start index lies in
            // 0..Count-1.
            _currIdx = UnityEngine.Random.Range(0, _bannerIconModelList.Count);
        }

        public override void ShowResultBanner(Vector2 showLocalPosition, float delay)
        {
            _adFreeReward.text = ScriptLocalization.coin.Replace("XX", _commonSetting.mpClickReward.ToString());

            _currIconModel = _bannerIconModelList[_currIdx];
            _appIconImage.sprite = _currIconModel.appIcon;
            _appIconImage.SetNativeSize();
            _appNameText.text = _currIconModel.appName;
            
            // Cycles through the icons: with 3 icons and index 2, the next showing uses icon 0.
            _currIdx++;
            if (_currIdx == _bannerIconModelList.Count)
            {
                _currIdx = 0;
            }

            base.ShowResultBanner(showLocalPosition, delay);
        }

        public override void OnPressedBanner()
        {
            //FENLEVIA 다운로드 리-오픈시간 초기화
            _adInfo.resetMpCoinTime.val = DateTime.Now.AddMinutes(_commonSetting.mpCoinPacingMin);
            Singleton<GameDataManager2>.Instance.SaveCache(DataType.AdInfo);
            
            //코인 증가
            var userInfo = GameDataManager2.userInfo_Cache;
            // Coins are added to the cached user info and saved, then the coin area counts up to
            // the new total over 0.5 seconds.
            userInfo.coin.val += _commonSetting.mpClickReward;
            Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);
            Singleton<GameSceneManager>.Instance.GetCurrSceneCoinArea()
                .ChangeGoodsValue(userInfo.coin.val, GoodsChangeType.CountUp, 0.5f);
            
            Singleton<GameSceneManager>.Instance.ChangeScene(SceneType.InGameScene);
            
            // On other platforms, such as the editor, no link opens but the reward and scene
            // change still happen.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    Application.OpenURL(_currIconModel.andLink);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    Application.OpenURL(_currIconModel.iosLink);
                    break;
            }
        }
    }
}
