using FENLEVIA.Base;

namespace FENLEVIA.UI
{
    /// <summary>
    /// The tutorial's guide text: fades in with Init and out with Release.
    /// </summary>
    public class TextToast : CanvasRootObject
    {
        const float FadeTime = 0.3f;

        public override void Init()
        {
            base.Init();
            SetActiveCanvasGroup(true, FadeTime);
        }

        public override void Release()
        {
            base.Release();
            SetActiveCanvasGroup(false, FadeTime);
        }
    }
}
