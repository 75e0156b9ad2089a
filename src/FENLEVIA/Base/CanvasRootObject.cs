/*
 * Turns a CanvasGroup fully on or off, with an optional DOTween fade of its alpha.
 */
using DG.Tweening;
using UnityEngine;

namespace FENLEVIA.Base
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasRootObject : MPObject
    {
        protected CanvasGroup group;

        protected virtual void Awake()
        {
            group = GetComponent<CanvasGroup>();
        }

        public void SetActiveCanvasGroup(bool enable, float fadeTime = 0)
        {
            // Stops any fade still running, so an earlier tween cannot override the new target.
            group.DOKill();
            // Interactable and raycast blocking change at once even during a fade, so a fade-out
            // stops input from its start.
            group.interactable = enable;

            if (fadeTime == 0)
                group.alpha = (enable) ? 1 : 0;
            else
                group.DOFade((enable) ? 1 : 0, fadeTime);

            group.blocksRaycasts = enable;
        }
    }
}
