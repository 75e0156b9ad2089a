/*
 * Tutorial popup that shows one canvas group at a time by alpha, starting from the first when
 * shown. NextTutorial steps forward with a punch-scale effect and stops at the last group. A tap
 * or the back key calls OnSkipPopup.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using FENLEVIA.Base;

namespace FENLEVIA.UI
{
    public class TutorialPopup : PopupBase
    {
        [SerializeField] private CanvasGroup[] tutoGroups;

        /// <summary>
        /// Starts as an empty delegate, so invoking it before a handler is assigned does nothing.
        /// </summary>
        public System.Action OnSkipPopup = () => { };

        private int currIdx;

        public override IEnumerator ShowPopup()
        {
            SetTutorialGroup(0);
            yield return base.ShowPopup();
        }

        public void OnPressedTutorialPopup()
        {
            OnSkipPopup(); //스킵
        }

        public override void OnPressedBackKey()
        {
            OnSkipPopup();
        }

        public void SetTutorialGroup(int idx)
        {
            if (idx < 0 || idx >= tutoGroups.Length)
            {
                Debug.LogError("Tuto Idx is Wrong: " + idx);
                return;
            }

            tutoGroups[currIdx].alpha = 0f;
            tutoGroups[idx].alpha = 1f;
            currIdx = idx;
        }

        //마지막에 다음 버튼 눌러도 아무 동작도 하지 않도록
        public void NextTutorial()
        {
            if (currIdx + 1 >= tutoGroups.Length)
            {
                return;
            }

            // Completing any running tween first keeps repeated taps from stacking punch scales.
            transform.DOComplete(true);
            transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f, 8, 0.5f);

            tutoGroups[currIdx].alpha = 0f;
            currIdx += 1;
            tutoGroups[currIdx].alpha = 1f;
        }
    }
}
