using FENLEVIA.Base;

namespace FENLEVIA.UI
{
    /// <summary>
    /// A short notice over the item button; SkipToast hides it at once.
    /// </summary>
    public class InfoToast : CanvasRootObject
    {
        public bool isShowing { get; private set; }

        public void SkipToast()
        {
            SetActiveCanvasGroup(false);
            isShowing = false;
        }
    }
}
