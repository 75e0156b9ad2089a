/*
 * Runs the in-game change item: a button that follows InGameData.CurChangeCount, a selection mode
 * in which the offered shapes pulse, and the payoff when one is clicked. PreInit must run first,
 * since it caches the user info and CommonSetting that the click and cancel paths read.
 * StartItemUsing stores the shapes array that ReleaseItemUse later walks, so it must come before
 * OnClickedShape and OnCancelUsingItem. A click spends one change count, destroys the chosen shape
 * through its own callback, refreshes the button, ends the first-use tutorial and charges
 * changeItemCost coins.
 */
using DG.Tweening;
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using FENLEVIA.Tutorial;
using FENLEVIA.UI;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.Logic
{
    public class ChangeItem : MPObject, ShapeItemInterface
    {
        [SerializeField]
        private Button button;

        [SerializeField] private Image _iconImage;
        [SerializeField] private Sprite enableSprite;
        [SerializeField] private Sprite disableSprite_day;
        [SerializeField] private Sprite disableSprite_night;
        [SerializeField]
        private ItemTutorial itemTutorial;
        /// <summary>
        /// True while the button is in its enabled state; OnGameEnd clears it without changing the
        /// sprite.
        /// </summary>
        public bool curEnable { get; private set; }
        [SerializeField]
        private InfoToast infoToast;

        private Shape[] shapes;
        private bool isEffecting;
        private Coroutine effRoutine;
        private Coroutine impactIconRoutine;

        private UserInfo userInfo_Cache;
        private CommonSetting commonSetting;
        public override void PreInit()
        {
            base.PreInit();
            itemTutorial.PreInit();
            userInfo_Cache = GameDataManager2.userInfo_Cache;
            commonSetting = SdbInstance<CommonSetting>.Get();
        }

        /// <summary>
        /// A leftCount of 0 or less starts the button disabled, showing the day or night disabled
        /// sprite.
        /// </summary>
        public void InitChangeItem(int leftCount)
        {
            base.Init();
            itemTutorial.Init();
            SetEnableButton(leftCount > 0);
        }

        public void OnGameEnd()
        {
            StopImpactIconCo();
            curEnable = false;
        }

        public override void Release()
        {
            base.Release();
            StopImpactIconCo();
        }

        public void StartImpactIconCo()
        {
            if (!curEnable)
                return;
            
           
        }
        
        public void StopImpactIconCo()
        {
         
        }

        public void StartItemUsing(Shape[] shapes)
        {
            StopImpactIconCo();
          
              
            this.shapes = shapes;
            for (int i = 0; i < shapes.Length; i++)
            {
                // DOComplete finishes any running tween first, so the pulse starts from that
                // tween's end scale and not from mid-animation.
                shapes[i].transform.DOComplete();
                // Loops -1 with Yoyo pulse forever between the current scale and 0.75, each leg
                // 0.4s, until ReleaseItemUse kills it.
                shapes[i].transform.DOScale(0.75f, 0.4f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            }
            // The tutorial finger shows only on the first use while counting, 130 units right of
            // the first shape; shapes must hold at least one entry when this branch runs.
            if(userInfo_Cache.isItemUseFirst.val && InGameData.Instance.isCounting)
                itemTutorial.PlayChangeShapePoint(shapes[0].transform.localPosition + new Vector3(130f, 0));
        }

        public void OnClickedShape(Shape shape)
        {
            Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ShapeChange);
            // The count is lowered and listeners notified before the button state is recomputed
            // below from the new value.
            InGameData.Instance.CurChangeCount--;
            InGameData.Instance.OnNotifyChangedChangeCount.Invoke();

            if (InGameData.Instance.isCounting)
            {
                InGameData.Instance.isCounted = true;
                InGameData.Instance.gameEndState = GameEndState.None;
            }

            // Stops every stored shape's pulse before the chosen one is destroyed, so no tween is
            // left running on it.
            ReleaseItemUse();
            // The second argument is true here, whereas Shape's own drop path passes false.
            shape.OnDestoryShape(shape, true, false);
            
            // After the decrement, e.g. 1 becoming 0 disables the button; any value above 0
            // re-enables it.
            if (InGameData.Instance.CurChangeCount <= 0)
            {
                SetEnableButton(false);
            }
            else
            {
               
                SetEnableButton(true);
            }

            if (infoToast.isShowing)
            {
                infoToast.SkipToast();
            }

            // The flag is not saved here; the UserInfo SaveCache call below runs after this
            // change.
            if (userInfo_Cache.isItemUseFirst.val)
            {
                userInfo_Cache.isItemUseFirst.val = false;
                itemTutorial.StopTutoFinger();
            }
            
            // #######################################################코인감소
            var userCoinSave = userInfo_Cache.coin;
            // The cost comes from CommonSetting cached in PreInit; e.g. coin 500 with cost 100
            // leaves 400, which is saved and then counted up on the scene's coin display over
            // 0.5s.
            userCoinSave.val -= commonSetting.changeItemCost;
            Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);
            Singleton<GameSceneManager>.Instance.GetCurrSceneCoinArea().ChangeGoodsValue(userCoinSave.val,GoodsChangeType.CountUp, 0.5f);
        }
        
        /// <summary>
        /// Cancelling spends nothing: no count, coin or button change, only the pulse is stopped.
        /// </summary>
        public void OnCancelUsingItem()
        {
            ReleaseItemUse();

            if(InGameData.Instance.isCounting)
            {
            }
            else
            {
                StartImpactIconCo();
            }
        
            

            // Unlike the click path, the first-use flag is cleared only while counting, and it is
            // saved right away.
            if (userInfo_Cache.isItemUseFirst.val && InGameData.Instance.isCounting)
            {
                userInfo_Cache.isItemUseFirst.val = false;

                Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);
                itemTutorial.StopTutoFinger();
            }

                
        }

        //Shape에 있는 Effect를 중지시킵니다.
        private void ReleaseItemUse()
        {
            // shapes is assigned only in StartItemUsing, which must have run first. DOKill stops
            // the infinite pulse at whatever scale it reached, so the scale is set back to one and
            // isUsingItem cleared.
            for (int i = 0; i < shapes.Length; i++)
            {
                shapes[i].isUsingItem = false;
                shapes[i].transform.DOKill();
                shapes[i].transform.localScale = Vector3.one;
            }
            
           
        }

        /// <summary>
        /// A zero or negative count returns false.
        /// </summary>
        public bool IsCanItemUse()
        {
            if (InGameData.Instance.CurChangeCount > 0)
                return true;
            else
                return false;
        }

        public void SetEnableButton(bool isOn)
        {
            curEnable = isOn;
            if (isOn)
            {
                this._iconImage.sprite = enableSprite;
                StartImpactIconCo();
            }
            else
            {
                var skinType = GameDataManager2.userInfo_Cache.uiSkinType.val;
                // Any skin value other than Day picks the night sprite.
                this._iconImage.sprite = skinType == UISkinType.Day ? disableSprite_day : disableSprite_night;
                StopImpactIconCo();
            }
        }
    }
}
