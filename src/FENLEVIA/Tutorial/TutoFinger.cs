using System.Collections;
using DG.Tweening;
using UnityEngine;
using FENLEVIA.Base;

namespace FENLEVIA.Tutorial
{
    /// <summary>
    /// The tutorial's pointing finger: taps on a spot, or drags from a shape to the board again
    /// and again until stopped.
    /// </summary>
    public class TutoFinger : CanvasRootObject
    {
        public override void Init()
        {
            base.Init();
            StopTutoFinger();
        }

        public override void Release()
        {
            base.Release();
            StopTutoFinger();
        }

        public void ResetTweens()
        {
            transform.DOKill();
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Taps on localPos: once, or until stopped when isLoop.
        /// </summary>
        public void PlayTouchFinger(Vector2 localPos, bool isLoop)
        {
            ResetTweens();
            transform.localPosition = localPos;
            SetActiveCanvasGroup(true);
            transform.DOScale(0.8f, 0.4f).SetLoops(isLoop ? -1 : 2, LoopType.Yoyo);
        }

        /// <summary>
        /// Drags from startPos (world) to endLocalPos (local) over and over; the caller stops the
        /// routine.
        /// </summary>
        public IEnumerator PlayDragFinger(Vector3 startPos, Vector2 endLocalPos)
        {
            while (true)
            {
                ResetTweens();
                transform.position = startPos;
                SetActiveCanvasGroup(true, 0.2f);
                yield return new WaitForSeconds(0.3f);
                yield return transform.DOLocalMove(endLocalPos, 1f).SetEase(Ease.InOutSine).WaitForCompletion();
                SetActiveCanvasGroup(false, 0.3f);
                yield return new WaitForSeconds(0.5f);
            }
        }

        public void StopTutoFinger()
        {
            ResetTweens();
            SetActiveCanvasGroup(false);
        }
    }
}
