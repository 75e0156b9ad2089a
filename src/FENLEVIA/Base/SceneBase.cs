using System.Collections;
using UnityEngine;
using FENLEVIA.UI;

namespace FENLEVIA.Base
{
    /// <summary>
    /// A screen driven by GameSceneManager: ShowWill fades it in, ShowDone runs once it is shown,
    /// DimissWill fades it out and DismissDone runs once it is gone.
    /// </summary>
    public class SceneBase : CanvasRootObject
    {
        public CoinArea coinArea;
        [SerializeField] protected float fadeTime = 0.3f;

        public override void PreInit()
        {
            base.PreInit();
            SetActiveCanvasGroup(false);
        }

        public virtual IEnumerator ShowWill()
        {
            transform.SetAsLastSibling();
            if (coinArea != null)
                coinArea.ShowCurrentValue();
            SetActiveCanvasGroup(true, fadeTime);
            yield return new WaitForSeconds(fadeTime);
        }

        public virtual void ShowDone()
        {
            Init();
        }

        public virtual IEnumerator DimissWill()
        {
            SetActiveCanvasGroup(false, fadeTime);
            yield return new WaitForSeconds(fadeTime);
        }

        public virtual void DismissDone()
        {
            Release();
        }

        public virtual void OnPressedBackKey()
        {
        }
    }
}
