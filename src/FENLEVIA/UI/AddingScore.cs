/*
 * Shows only the gain between two scores as a "+N" label that moves up 50 units from a spot saved
 * in PreInit over 0.6 seconds, while its canvas group is switched off over the same time. Each new
 * show and each Release first kills the running move and snaps back to that spot, so shows do not
 * stack.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Base;

namespace FENLEVIA.UI
{
    /// <summary>
    /// Shows the points just added ("+N") beside the score, rising and fading out.
    /// </summary>
    public class AddingScore : CanvasRootObject
    {
        [SerializeField] private Text addText;

        private Vector3 oriPos;

        public override void PreInit()
        {
            base.PreInit();
            oriPos = transform.localPosition;
        }

        public override void Init()
        {
            base.Init();
            SetActiveCanvasGroup(false);
        }

        public override void Release()
        {
            base.Release();
            transform.DOKill();
            transform.localPosition = oriPos;
            SetActiveCanvasGroup(false);
        }

        public void SetScore(int newScore, int lastScore)
        {
            // Only the gap is shown: newScore 120 after lastScore 100 gives "+20".
            addText.text = "+" + (newScore - lastScore);
            transform.DOKill();
            transform.localPosition = oriPos;
            SetActiveCanvasGroup(true);
            transform.DOLocalMoveY(oriPos.y + 50f, 0.6f);
            SetActiveCanvasGroup(false, 0.6f);
        }
    }
}
