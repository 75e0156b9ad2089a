// Stand-in for the Unity engine's UI graphics (UnityEngine.UI: Graphic, MaskableGraphic, Image, Text, RawImage,
// VertexHelper): they hold what they would draw; nothing is rendered.

namespace UnityEngine.UI
{
    // Mesh data a graphic would fill to be drawn; nothing is drawn here, so it holds none.
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        // Sprites carry no pixel size here, so the rect keeps its size.
        public void SetNativeSize()
        {
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture2D m_Texture;

        public Texture2D texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}
