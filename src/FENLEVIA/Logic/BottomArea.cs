using System.Collections.Generic;
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// The area under the board: the shape tray and the change item with its button.
    /// </summary>
    public class BottomArea : MPObject
    {
        [SerializeField] private ShapeGenerator shapeGenerator;
        [SerializeField] private ChangeItem changeItem;

        private CommonSetting commonSetting;

        public override void PreInit()
        {
            base.PreInit();
            commonSetting = SdbInstance<CommonSetting>.Get();
            shapeGenerator.PreInit();
            changeItem.PreInit();
        }

        public void InitBottomArea(SaveShapeData[] saveShapes, int leftChangeItemCount, List<int> ignoreBlockIdList)
        {
            base.Init();
            shapeGenerator.InitShapeGenerator(saveShapes, ignoreBlockIdList);
            changeItem.InitChangeItem(leftChangeItemCount);
        }

        public override void Release()
        {
            base.Release();
            shapeGenerator.Release();
            changeItem.Release();
        }

        public ChangeItem GetChangeItem()
        {
            return changeItem;
        }

        // The round is over: the change item is done for this round.
        public void OnGameEnd()
        {
            changeItem.OnGameEnd();
        }

        // The end countdown starts; a change made during it keeps the round going.
        public void OnGameOver()
        {
            InGameData.Instance.isCounting = true;
        }

        public void OnCounterEnd()
        {
            InGameData.Instance.isCounting = false;
        }

        /// <summary>
        /// The change button. Pressed while a shape is being chosen, it stops the choice. Otherwise
        /// it needs a charge left and changeItemCost coins (too few coins opens the shop as
        /// shop-lack), then the tray shapes wait for a tap.
        /// </summary>
        public void OnPressedChangeButton()
        {
            if (!isInit || InGameData.Instance.isTutorial)
                return;

            if (shapeGenerator.IsUsingItem())
            {
                changeItem.OnCancelUsingItem();
                return;
            }

            if (!changeItem.IsCanItemUse())
                return;

            if (GameDataManager2.userInfo_Cache.coin.val < commonSetting.changeItemCost)
            {
                Singleton<PopupManager>.Instance.ShowPopup(PopupType.ShopLackPopup);
                return;
            }

            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ButtonClick);
            shapeGenerator.UseItem(changeItem);
        }
    }
}
