/*
 * Base for result banners. PreInit caches the RectTransform and Button and hides the canvas group.
 * InitReusltBanner parks the banner one screen width to the left with its button disabled.
 * ShowResultBanner enables the button, fades the group in and slides the banner to x = 0 after the
 * given delay, calling ShowDone when the slide ends.
 */
using DG.Tweening;
using FENLEVIA.Base;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA
{
    public abstract class ResultBannerBase : CanvasRootObject
    {
        private RectTransform _rectTrs;
        protected Button _button;
        
        public override void PreInit()
        {
            base.PreInit();
            
            _rectTrs = GetComponent<RectTransform>();
            _button = GetComponent<Button>();
            
            SetActiveCanvasGroup(false, 0f);
        }

        public virtual void InitReusltBanner()
        {
            _rectTrs.localPosition = new Vector2(-Screen.width, 0);
            _button.interactable = false;
        }
        
        public virtual void ShowResultBanner(Vector2 showLocalPosition, float delay)
        {
            _button.interactable = true;
            _rectTrs.localPosition = showLocalPosition;
            Debug.Log("SetActiveCanvasGroup!!!");
            SetActiveCanvasGroup(true, 0.2f);
            
            transform.DOLocalMoveX(0, 0.3f).SetDelay(delay).OnComplete(ShowDone);
        }

        public virtual void HideResultBanner()
        {
            SetActiveCanvasGroup(false, 0f);
        }

        public abstract bool IsCanShow();

        /// <summary>
        /// sizeDelta.y equals the on-screen height only when the vertical anchors coincide.
        /// </summary>
        public float GetHeight()
        {
            return _rectTrs.sizeDelta.y;
        }
        
        public abstract void OnPressedBanner();

        public virtual void ShowDone()
        {
        }
    }
}
