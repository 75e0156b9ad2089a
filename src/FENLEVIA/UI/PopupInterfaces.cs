using System.Collections;

namespace FENLEVIA.UI
{
    /// <summary>
    /// A popup that waits for content once shown; PopupManager stops the wait when it hides.
    /// </summary>
    public interface ILoadContentPopup
    {
        IEnumerator WaitforContent();
    }

    /// <summary>
    /// A popup shared by several PopupTypes that sets its title for the one asked for.
    /// </summary>
    public interface ITitleEditablePopup
    {
        void SetTitle(PopupType popupType);
    }
}
