using FENLEVIA.Base;

namespace FENLEVIA.UI
{
    /// <summary>
    /// The dark layer behind a popup; it fades in on top of what is open and fades out when the
    /// popup closes.
    /// </summary>
    public class Dimming : CanvasRootObject
    {
        const float FadeTime = 0.2f;

        public override void PreInit()
        {
            base.PreInit();
            SetActiveCanvasGroup(false);
        }

        public void ShowDimming()
        {
            transform.SetAsLastSibling();
            SetActiveCanvasGroup(true, FadeTime);
        }

        public void HideDimming()
        {
            SetActiveCanvasGroup(false, FadeTime);
        }
    }
}
