/*
 * Shop popup that lists in-app products. PreInit looks up coin and remove-ad product ids, sizes
 * the panel for the product count, spawns one ShopCell per product in a vertical column and
 * subscribes to purchase events. Init, on each opening, initializes billing, pauses the in-game
 * timer, fills prices until they have loaded once, lays the cells out again and brings the coin
 * area in front. Release resumes the timer and returns the coin area. A coin purchase adds the
 * configured amount for that index and saves; a remove-ad purchase destroys that cell and closes
 * the gap.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using DG.Tweening;
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.Util;

namespace FENLEVIA.UI
{
    public class ShopPopup : PopupBase, ILoadContentPopup, ITitleEditablePopup
    {
        //상점 프리팹 groups => 화폐를 보유하고 있는 셀
        [SerializeField] private ShopCell shopCellPrefab;

        //상점 타이틀 로컬라이즈
        [SerializeField] private Localize shopTitleLocal;

        [SerializeField] private FreeShopCoinButton _freeShopCoinButton;
        
        /// <summary>
        /// Product ids are matched by keyword; their order sets the cell order and the index into
        /// commonSetting.coins and the price list.
        /// </summary>
        private string[] coinProducts, removeAdProduct; //화폐, 광고 제거 수집

        private RectTransform rectTrs; //Shop Panel의 레이아웃
        private Vector2 oriPopupSize;  //Shop Panel 원본 레이아웃 사이즈

        private ShopCell removeAdCell; //광고 제거 아이템
        
        private ShopCell[] coinCells;  //화폐 아이템

        private bool isLoadAllProduct; //인앱 아이템 모두 가져왔는지 확인
        private CommonSetting commonSetting;

        private CoinArea curCoinArea;

        private bool isPreInitDone;
        private bool isRestoreButtonVisible;
        /// <summary>
        /// Vertical step between cells, and also the panel height added per product.
        /// </summary>
        [SerializeField] private float eachSizeY;

        [SerializeField] private GameObject iosRestoreButton;

        /// <summary>
        /// spawnPosY is the next cell's anchored y; it starts at -420 and drops by eachSizeY per
        /// cell.
        /// </summary>
        private float spawnPosY, shopContentSizeY;

        private Coroutine delayChangeRoutine;

        public override void PreInit()
        {
            base.PreInit();
            rectTrs = GetComponent<RectTransform>();
            oriPopupSize = rectTrs.sizeDelta;
            isLoadAllProduct = false;

            //In Ios platform, restore button visible
            isRestoreButtonVisible = Application.platform == RuntimePlatform.IPhonePlayer;
            var isRemoveAd = GameDataManager2.userInfo_Cache.isRemoveAd.val;
            commonSetting = SdbInstance<CommonSetting>.Get();

            coinProducts = Singleton<BillingManager2>.Instance.GetProductIdsByKeywords(ProductType.Consumable, "coin");
            removeAdProduct =
                Singleton<BillingManager2>.Instance.GetProductIdsByKeywords(ProductType.NonConsumable, "remove");
            // Remove-ad counts only if it is not already owned; e.g. 5 coin ids and 1 remove id,
            // not owned, gives 6 cells.
            var productSum = coinProducts.Length + (isRemoveAd ? 0 : removeAdProduct.Length);

            //조절 팝업사이즈 조절
            spawnPosY = -420f;
            // The panel grows by eachSizeY per product and shrinks by 50 when the restore button
            // is hidden.
            rectTrs.sizeDelta = new Vector2(oriPopupSize.x, oriPopupSize.y + 
                                                   eachSizeY * productSum + (isRestoreButtonVisible ? 0 : -50));

            _freeShopCoinButton.PreInit();

            if (!isRemoveAd)
            {
                // Built before the coin cells, so it takes the top slot at -420.
                removeAdCell = InitCell(ShopCellType.AdRemove, ScriptLocalization.removeAdTitle,
                    string.Empty, removeAdProduct[0]);
            }

            //화폐 생성
            coinCells = new ShopCell[coinProducts.Length];

            Debug.Log("[YC] COIN product Len: " + coinProducts.Length);
            for (int i = 0; i < coinProducts.Length; i++)
            {
                // commonSetting.coins is indexed in step with coinProducts, so it needs at least
                // as many entries.
                string str = ScriptLocalization.coin.Replace("XX", commonSetting.coins[i].ToString());

                // Tiers are counted from the end: with 5 coin products, indices 0-1 are Coin, 2-3
                // ManyCoin and 4 SoManyCoin.
                if (i < coinProducts.Length - 3)
                {
                    coinCells[i] = InitCell(ShopCellType.Coin, str, string.Empty, coinProducts[i]);
                    continue;
                }
                else if (i < coinProducts.Length - 1)
                {
                    coinCells[i] = InitCell(ShopCellType.ManyCoin, str, string.Empty, coinProducts[i]);
                    continue;
                }

                coinCells[i] = InitCell(ShopCellType.SoManyCoin, str, string.Empty, coinProducts[i]);
            }

            iosRestoreButton.SetActive(isRestoreButtonVisible);
            // UpdateProducts returns early until this is set.
            isPreInitDone = true;
            
            Singleton<BillingManager2>.Instance.billingListener.OnBuyedCoin += OnBuyedCoin;
            Singleton<BillingManager2>.Instance.billingListener.OnBuyedRemoveAd += OnBuyedRemoveAd;
        }

        private ShopCell InitCell(ShopCellType shopCellType, string productName, string price, string productID = null)
        {
            // The cell is parented under the popup with worldPositionStays false, so its local
            // layout comes from the prefab.
            var shopCell = Instantiate(shopCellPrefab, transform, false);
            shopCell.PreInitShopCell(shopCellType, productName, price, productID);
            shopCell.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, spawnPosY);

            // Each call moves down one step, so the order of calls sets the vertical order.
            spawnPosY -= eachSizeY;

            return shopCell;
        }

        public override void Init()
        {
            base.Init();

            Singleton<BillingManager2>.Instance.InitBillingManager2();
            Singleton<InGameController>.Instance.OnPauseTimer(true);
            
            // Prices are fetched until one attempt gets both price lists; later openings skip
            // this.
            if (!isLoadAllProduct)
            {
                LoadProducts();
            }
            
            _freeShopCoinButton.Init();
            // Runs on each opening, so a remove-ad bought in the meantime drops its cell.
            UpdateProducts();
            
            curCoinArea = Singleton<GameSceneManager>.Instance.GetCurrSceneCoinArea();
            curCoinArea.SetFrontPopup(Singleton<PopupManager>.Instance.coinPopupTrs, 
                Singleton<GameSceneManager>.Instance.currSceneType, true, true);
        }

        public override void Release()
        {
            base.Release();

            Singleton<InGameController>.Instance.OnPauseTimer(false);
            // Uses the curCoinArea that Init stored.
            curCoinArea.ReturnParent();
        }

        /// <summary>
        /// 상품 목록에 해당하는 가격을 불러옵니다.
        /// 모바일의 인앱결제만 가능하고 에디터에서는 Null 값을 가집니다.
        /// </summary>
        private void LoadProducts()
        {
            var removeAdPrices = Singleton<BillingManager2>.Instance.GetPriceByKeyword(ProductType.NonConsumable, "remove_ad");
            var prices =
                Singleton<BillingManager2>.Instance.GetPriceByKeyword(ProductType.Consumable, "coin");

            // A null list leaves the flag false, so the next Init tries again.
            if (removeAdPrices == null || prices == null)
            {
                isLoadAllProduct = false;
                return;
            }

            isLoadAllProduct = true;
            if (removeAdCell != null)
            {
                removeAdCell.SetPrice(removeAdPrices[0]);
            }

            for (int i = 0; i < coinProducts.Length; i++)
            {
                // Prices are matched to cells by index, so the price list needs at least
                // coinProducts.Length entries.
                coinCells[i].SetPrice(prices[i]);
            }
        }

        public void UpdateProducts()
        {
            if (isPreInitDone == false)
            {
                return;
            }
            
            var isRemoveAd = GameDataManager2.userInfo_Cache.isRemoveAd.val;
            var productSum = coinProducts.Length + (isRemoveAd ? 0 : removeAdProduct.Length);

            // Same sizing as PreInit, but it shrinks by 100 when the restore button is hidden.
            rectTrs.sizeDelta = new Vector2(oriPopupSize.x, oriPopupSize.y + 
                                                            eachSizeY * productSum + (isRestoreButtonVisible ? 0 : -100));
            
            // Layout restarts from the top, so cells are placed in the same order PreInit spawned
            // them.
            spawnPosY = -420f;
            
            if (removeAdCell != null)
            {
                if (!isRemoveAd)
                {
                    SetPositionCell(removeAdCell);
                }
                else
                {
                    // Once removal is owned, the cell is destroyed and nulled, so later calls skip
                    // this branch and the coin cells move up one slot.
                    Destroy(removeAdCell.gameObject);
                    removeAdCell = null;
                }
            }
            
            if (coinCells != null)
            {
                for (int i = 0; i < coinProducts.Length; i++)
                {
                    SetPositionCell(coinCells[i]);
                }
            }
        }

        private void SetPositionCell(ShopCell cell)
        {
            cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, spawnPosY);
            spawnPosY -= eachSizeY;
        }

        public IEnumerator WaitforContent()
        {
            yield break;
        }

        public void SetTitle(PopupType popupType)
        {
            switch (popupType)
            {
                //Shop Title
                case PopupType.ShopPopup:
                    // The normal shop title and the lack-of-coin title use different terms and
                    // fonts; other popup types leave the title unchanged.
                    shopTitleLocal.SetTerm("storeTitle", "PopupTitleFont");
                    break;
                //Lack of Gold Title
                case PopupType.ShopLackPopup:
                    shopTitleLocal.SetTerm("lackCoinTitle", "ExtraBoldText");
                    break;
            }
        }

        /// <summary>
        /// 구매 복원 버튼에 연결됩니다.
        /// </summary>
        public void OnPressedRestroeButton()
        {
            Singleton<BillingManager2>.Instance.RestorePurchase();
        }
        
        public void OnBuyedRemoveAd()
        {
            UpdateProducts();
        }

        /// <summary>
        /// idx indexes commonSetting.coins; e.g. 100 current coins and coins[idx] of 500 give a
        /// display target of 600 before the cache is updated and saved.
        /// </summary>
        private void OnBuyedCoin(int idx)
        {
            var curCoin = GameDataManager2.userInfo_Cache.coin.val;
            var addCoin = commonSetting.coins[idx];
            Debug.Log("CUR COIN : " + curCoin + ", ADD COIN : " + addCoin);
            
            curCoinArea.ChangeGoodsValue(curCoin + addCoin, GoodsChangeType.OncePunchScale, 0.4f);
            GameDataManager2.userInfo_Cache.coin.val += addCoin;
            Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);
        }
        

        /// <summary>
        /// Waits delay seconds of scaled frame time, then updates the coin display to coinVal.
        /// </summary>
        private IEnumerator DelayChangeValue(int coinVal, float delay)
        {
            var curTime = 0f;
            while (curTime < delay)
            {
                curTime += Time.deltaTime;
                yield return null;
            }
            
            curCoinArea.ChangeGoodsValue(coinVal, GoodsChangeType.OncePunchScale, 0.4f);
        }
    }
}
