/*
 * Builds a column of daily check cells once and, on each opening, advances the user's daily reward
 * step, grants that day's coins and saves. PreInit creates _dailyCount cells whose rewards come
 * from CommonSetting.dailyRewards. Init wraps progress back to day 1 after the last day, lights
 * every cell up to today and brings the scene's coin area in front of the popup. ShowPopup counts
 * the coin display up and animates today's mark, and Release returns the coin area to its parent.
 */
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class DailyRewardPopup : PopupBase
    {
        [SerializeField] private DailyCheckCell _dailyCheckCellPrefab;
        [SerializeField] private int _dailyCount;
        [SerializeField] private int _cellMargin;

        private List<DailyCheckCell> _dailyCheckCellList;

        private CommonSetting _commonSetting;

        private CoinArea _curCoinArea;

        private DailyCheckCell _curCheckCell;

        public override void PreInit()
        {
            base.PreInit();

            _commonSetting = SdbInstance<CommonSetting>.Get();

            _dailyCheckCellList = new List<DailyCheckCell>();

            Vector2 startPos = new Vector2(0, 165f);

            // dailyRewards must hold at least _dailyCount entries. Each cell is placed below the
            // previous one by its own height plus _cellMargin; with 100-high cells and a margin of
            // 10, cells land at y = 165, 55, -55 and so on.
            for(int i=0;i<_dailyCount;i++)
            {
                DailyCheckCell cell = Instantiate(_dailyCheckCellPrefab, transform, false);
                cell.PreInitCell(new DailyCheckCellData()
                {
                    dayCount = i + 1,
                    dayReward = _commonSetting.dailyRewards[i],
                    isLastCell = i == _dailyCount - 1
                });
                cell.transform.localPosition = startPos;

                _dailyCheckCellList.Add(cell);

                startPos.y -= cell.GetComponent<RectTransform>().sizeDelta.y + _cellMargin;
            }
        }

        public override void Init()
        {
            base.Init();

            int currProg = GameDataManager2.userInfo_Cache.dailyRewardProgress.val;
            // With _dailyCount 7, stored progress 3 becomes day 4, while stored 7 becomes 8 and
            // wraps to 1, starting a new cycle and granting dailyRewards[0].
            currProg += 1;

            if(currProg > _dailyCount)
            {
                currProg = 1;
            }

            for(int i=0;i<_dailyCheckCellList.Count;i++)
            {
                _dailyCheckCellList[i].SetEnableCell(i < currProg);
            }

            GameDataManager2.userInfo_Cache.dailyRewardProgress.val = currProg;
            GameDataManager2.userInfo_Cache.coin.val += _commonSetting.dailyRewards[currProg - 1];

            Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);

            _curCoinArea = Singleton<GameSceneManager>.Instance.GetCurrSceneCoinArea();
            _curCoinArea.SetFrontPopup(Singleton<PopupManager>.Instance.coinPopupTrs, Singleton<GameSceneManager>.Instance.currSceneType, false, true);

            _curCheckCell = _dailyCheckCellList[currProg - 1];

            _curCheckCell.SetMark(false);
        }

        public override void Release()
        {
            base.Release();

            _curCoinArea.ReturnParent();
        }

        public override IEnumerator ShowPopup()
        {
            _curCoinArea.ChangeGoodsValue(GameDataManager2.userInfo_Cache.coin.val, GoodsChangeType.CountUp, 0.8f);
            yield return base.ShowPopup();

            // isShown is held false during the 0.4 s mark animation, so handlers that check it
            // ignore input until the animation ends.
            isShown = false;
            _curCheckCell.PlayParticle();
            _curCheckCell.EnableMarkWithAnimation(0.4f);
            yield return new WaitForSeconds(0.4f);

            isShown = true;
        }
    }
}
