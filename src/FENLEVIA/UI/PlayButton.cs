using FENLEVIA.Base;

namespace FENLEVIA.UI
{
    /// <summary>
    /// The title's play button: usable again each time the title is shown, off once pressed.
    /// </summary>
    public class PlayButton : ButtonBase
    {
        public override void Init()
        {
            base.Init();
            button.interactable = true;
        }

        public void OnPressedPlayButton()
        {
            button.interactable = false;
        }
    }
}
