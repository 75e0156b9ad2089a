/*
 * Points a tutorial finger at the item change button or at a shape, showing the canvas group while
 * it plays and hiding it again on stop. The isPlaying flag ties the play and stop calls together.
 */
using UnityEngine;
using FENLEVIA.Base;
using FENLEVIA.Sdb;
using DG.Tweening;

namespace FENLEVIA.Tutorial
{
    public class ItemTutorial : CanvasRootObject
    {
        [SerializeField]
        TutoFinger tutoFinger;

        private bool isPlaying = false;

        public override void PreInit()
        {
            base.PreInit();
            SetActiveCanvasGroup(false);
        }

        public override void Init()
        {
            base.Init();
            tutoFinger.Init();
        }

        public void PlayChangeButtonPoint(Vector2 changeButtonLocalPos)
        {
            tutoFinger.ResetTweens();
            SetActiveCanvasGroup(true);
            Debug.Log("CHANG BUTTON LO: " + changeButtonLocalPos);
            // The finger aims 30 right and 30 below the button's local position; for a shape it
            // aims 175 above.
            tutoFinger.PlayTouchFinger(changeButtonLocalPos + new Vector2(30, -30), true);

            isPlaying = true;
        }

        public void PlayChangeShapePoint(Vector2 shapeLocalPos)
        {
            tutoFinger.ResetTweens();
            SetActiveCanvasGroup(true);
            Debug.Log("CHANG BUTTON LO: " + shapeLocalPos);
            tutoFinger.PlayTouchFinger(shapeLocalPos + new Vector2(0, 175), true);

            isPlaying = true;
        }

        public void StopTutoFinger()
        {
            // A stop without a running play returns at once, so repeated stops leave the canvas
            // alone.
            if (!isPlaying)
            {
                return;
            }

            tutoFinger.StopTutoFinger();
            SetActiveCanvasGroup(false);
            isPlaying = false;
        }
    }
}
