// Stand-in for the Unity engine's UI controls (UnityEngine.UI: Selectable, Button, Toggle, Slider, CanvasScaler):
// they hold their state.
namespace UnityEngine.UI
{
    /// <summary>
    /// Controls keep their values as plain fields, and setters only store them, whereas Unity's
    /// controls also refresh their look and raise change events.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn = true;

        public bool isOn
        {
            get { return m_IsOn; }
            set { m_IsOn = value; }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        // Kept within the default range 0..1.
        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] float m_MatchWidthOrHeight;

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }
    }
}
