using System.Collections;
using DG.Tweening;
using UnityEngine;
using FENLEVIA.Util;

namespace FENLEVIA.Base
{
    /// <summary>
    /// A popup shown and hidden by PopupManager: hidden after PreInit, Init before each show,
    /// Release after each hide. isShown is true only while it takes input.
    /// </summary>
    public class PopupBase : CanvasRootObject
    {
        [SerializeField] protected float showTime = 0.2f;

        public bool isShown { get; protected set; }

        public override void PreInit()
        {
            base.PreInit();
            isShown = false;
            SetActiveCanvasGroup(false);
        }

        /// <summary>
        /// Comes to the front, fades in and scales up from 0.8.
        /// </summary>
        public virtual IEnumerator ShowPopup()
        {
            transform.SetAsLastSibling();
            transform.localScale = Vector3.one * 0.8f;
            SetActiveCanvasGroup(true, showTime);
            yield return transform.DOScale(1f, showTime).SetEase(Ease.OutBack).WaitForCompletion();
            isShown = true;
        }

        public virtual IEnumerator HidePopup()
        {
            isShown = false;
            SetActiveCanvasGroup(false, showTime);
            yield return new WaitForSeconds(showTime);
            Release();
        }

        public virtual void OnPressedBackKey()
        {
            OnPressedCloseButton();
        }

        public virtual void OnPressedCloseButton()
        {
            if (!isShown)
                return;
            Singleton<PopupManager>.Instance.PopHidePopup();
        }
    }
}
