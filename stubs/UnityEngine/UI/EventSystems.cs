// Stand-in for the Unity engine's event system types (UnityEngine.EventSystems): pointer event data and handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    // The scene's input dispatcher; here only the object that event data belongs to.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }
}
