/*
 * Shows and hides modal popups as a stack. Each popup comes from a serialized dictionary by
 * PopupType and is covered by a pooled dimming layer. ShowPopup pushes a type and runs its show
 * coroutine; PopHidePopup hides the top one, and when the stack empties, a queued popup is shown
 * next. One isTransition flag blocks back-key handling, hiding and unqueued shows while an
 * animation runs. A separate loading popup lives outside the stack, with a timed auto-hide.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Base;
using FENLEVIA.Util;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using System.Collections.Generic;
using FENLEVIA.Logic;

namespace FENLEVIA
{
    public class PopupManager : Singleton<PopupManager>
    {
        #region Properties
        public Stack<PopupType> popupStack { get; private set; }
        public Queue<PopupType> popupQueue { get; private set; }
        #endregion
        #region Fields Inspector

        [SerializeField] private PopupDictionary popupDic;
        [SerializeField] Dimming dimmingPrefab;
        [SerializeField] private PopupBase loadingPopup;

        #endregion
        #region Fields
        [SerializeField] private CanvasScaler scaler;
        #endregion
        #region Fields Private
        public Transform coinPopupTrs;
        private bool isTransition = false;
        private ObjectPool<Dimming> dimmingPool;
        private Stack<Dimming> dimmingStack;
        private Coroutine loadContentRoutine;
        private CommonSetting commonSetting;
        private ShapeGenerator shapeGenerator;
        #endregion
        #region Init

        public void InitPopupManager()
        {
            scaler.matchWidthOrHeight = GameUtil.GetScaleMatch();
            commonSetting = SdbInstance<CommonSetting>.Get();
            popupStack = new Stack<PopupType>();
            popupQueue = new Queue<PopupType>();
            dimmingPool = new ObjectPool<Dimming>(dimmingPrefab, "Dimming", this.transform, popupDic.Count, 4, true);
            dimmingStack = new Stack<Dimming>();
            foreach (var popup in popupDic)
            {
                popup.Value.PreInit();
            }
            // ShopLackPopup reuses the ShopPopup instance under a second key; it is added after
            // the PreInit loop, so that instance is pre-initialized once.
            popupDic.Add(PopupType.ShopLackPopup, popupDic[PopupType.ShopPopup]);

            loadingPopup.PreInit();

            isTransition = false;
            shapeGenerator = InGameController.Instance.shapeGenerator;
        }
        #endregion


        #region 팝업 보이기 메소드와 Coroutine
        //큐 사용했음. 큐 사용을 원하면 isQueued param에 true를 넘기기만 해주면 되도록
        //같은 팝업이 전후로 열렸을 경우 return하도록
        public void ShowPopup(PopupType showingPopup, bool isQueued = false)
        {
            Debug.Log("SHOW PopUP: " + showingPopup);
            if (!IsInPopupDic(showingPopup))
            {
                Debug.LogError("This PopupType is Not Impl!!");
                return;
            }
            // Queued requests wait whenever any popup is open, even during a transition. With an
            // empty stack they show at once and skip the overlap and transition checks.
            if (isQueued)
            {
                if (popupStack.Count > 0)
                {
                    popupQueue.Enqueue(showingPopup);
                    return;
                }
            }
            else
            {
                if (IsOverlapPopup(showingPopup))
                    return;
                if (isTransition)
                    return;
            }
            shapeGenerator.AllCancelShpaes();
            StartCoroutine(ShowPopupRoutine(showingPopup));
        }

        IEnumerator ShowPopupRoutine(PopupType showingPopup)
        {
            isTransition = true;
            // The type is pushed before the animation, so IsOverlapPopup already rejects a repeat
            // while it animates in, and PushDimming sees the new stack count.
            popupStack.Push(showingPopup);
            PushDimming();
            // SetTitle receives the requested key, so the one instance registered as both
            // ShopPopup and ShopLackPopup is told which key opened it.
            if (popupDic[showingPopup] is ITitleEditablePopup)
                (popupDic[showingPopup] as ITitleEditablePopup).SetTitle(showingPopup);

            popupDic[showingPopup].Init();
            yield return popupDic[showingPopup].ShowPopup();

            if (popupDic[showingPopup] is ILoadContentPopup)
                loadContentRoutine = StartCoroutine((popupDic[showingPopup] as ILoadContentPopup).WaitforContent());

            isTransition = false;
        }
        #endregion
        #region 백버튼 입력시 호출

        public void OnPressedBackKey()
        {
            if (popupStack.Count == 0)
                return;
            if (isTransition)
                return;
            popupDic[popupStack.Peek()].OnPressedBackKey();
        }
        #endregion
        #region 팝업 지우기 메소드와 Coroutine

        //스택에서 팝한 pop의 타입으로 지움
        public void PopHidePopup()
        {
            if (popupStack.Count == 0)
                return;
            if (isTransition)
                return;

            // Peek, not Pop: the type stays on the stack until the hide animation ends, so overlap
            // and back-key checks still count it meanwhile.
            PopupType popType = popupStack.Peek();
            StartCoroutine(HidePopupRoutine(popType));
        }

        IEnumerator HidePopupRoutine(PopupType hidingPopup)
        {
            isTransition = true;

            if (loadContentRoutine != null)
                StopCoroutine(loadContentRoutine);

            yield return popupDic[hidingPopup].HidePopup();
            //스택이 비어 있지 않으면 스택에 쌓여 있던 팝업을 보여주고
            //큐가 비어 있지 않으면 큐에 쌓여있던 팝업을 보여줌
            popupStack.Pop();
            // isTransition is cleared before the queued popup is shown, otherwise that ShowPopup
            // call would be rejected.
            isTransition = false;
            // When the last popup closes and one is queued, its dimming stays. ShowPopupRoutine
            // pushes the new type, and PushDimming sees 1 dimming for 1 popup, so it adds none. In
            // every other case one dimming layer is released.
            if (popupStack.Count == 0 && popupQueue.Count > 0)
            {
                PopupType nextPopup = popupQueue.Dequeue();
                ShowPopup(nextPopup);
            }
            else
                PopDimming();
        }
        #endregion

        #region 딤드
        void PushDimming()
        {
            if (dimmingStack.Count == popupStack.Count)
                return;
            var dimming = dimmingPool.Pop();
            dimming.Init();
            dimming.ShowDimming();
            dimmingStack.Push(dimming);
        }

        void PopDimming()
        {
            var dimmingObj = dimmingStack.Pop();
            dimmingObj.HideDimming();
            dimmingPool.Push(dimmingObj);
        }
        #endregion
        #region Method

        public PopupBase GetPopup(PopupType popupType)
        {
            if (!IsInPopupDic(popupType))
                return null;
            return popupDic[popupType];
        }

        bool IsInPopupDic(PopupType checkType)
        {
            foreach (var item in popupDic)
            {
                if (checkType == item.Key)
                    return true;
            }
            return false;
        }
        bool IsOverlapPopup(PopupType checkType)
        {
            foreach (var item in popupStack)
            {
                if (item == checkType)
                    return true;
                // An open ShopPopup also blocks LackStarPopup, so that popup never stacks above
                // the shop.
                if (item == PopupType.ShopPopup && checkType == PopupType.LackStarPopup)
                    return true;

            }

            return false;
        }
        #endregion

        #region LoadingPopup
        Coroutine loadingPopupRoutine;
        bool isShowLoading = false;
        public void ShowLoadingPopup()
        {
            loadingPopupRoutine = RestartCo(loadingPopupRoutine, loadingPopup.ShowPopup());
            // Invoke finds the method by its string name, so renaming HideLoadingPopup stops the
            // automatic hide after loadingPopupDuration seconds.
            Invoke("HideLoadingPopup", commonSetting.loadingPopupDuration);
            isShowLoading = true;
        }
        public void HideLoadingPopup()
        {
            // The flag makes a second hide a no-op, such as the timed one after a manual call; a
            // manual hide also cancels the pending Invoke.
            if (!isShowLoading)
                return;
            Debug.Log("HIDE POPUP");
            isShowLoading = false;
            CancelInvoke("HideLoadingPopup");
            if (loadingPopupRoutine != null)
                StopCoroutine(loadingPopupRoutine);
            // The show coroutine is stopped first, so the show and hide animations never run at
            // the same time on the loading popup.
            loadingPopupRoutine = StartCoroutine(loadingPopup.HidePopup());
        }
        #endregion
        #region Coroutine Util
        protected Coroutine RestartCo(Coroutine stopCo, IEnumerator startCo)
        {
            if (stopCo != null)
            {
                StopCoroutine(stopCo);
                // Assigning null to the parameter leaves the caller's variable unchanged; callers
                // store the returned handle instead.
                stopCo = null;
            }
            if (startCo != null)
            {
                return StartCoroutine(startCo);
            }
            return null;
        }
        #endregion
    }
}
