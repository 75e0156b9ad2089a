/*
 * Loading popup whose ShowPopup skips any animated show. In a single frame it moves to the last
 * sibling, enables its canvas group, runs Init and sets isShown.
 */
using FENLEVIA.Base;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class LoadingPopup : PopupBase
    {
        public override IEnumerator ShowPopup()
        {
            transform.SetAsLastSibling();
            SetActiveCanvasGroup(true, 0);

            Init();
            transform.localScale = Vector3.one;
            isShown = true;

            yield break;
        }
    }
}
