using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Sdb;
using FENLEVIA.Util;

namespace FENLEVIA
{
    /// <summary>
    /// A graphic coloured by the UI skin: it registers with SkinManager and tweens to the colour
    /// of its skinType when the skin changes.
    /// </summary>
    public class SkinObject : MonoBehaviour
    {
        public UISkinObjectType skinType;

        Graphic graphic;

        void Awake()
        {
            graphic = GetComponent<Graphic>();
            Singleton<SkinManager>.Instance.AddSkinObject(this);
        }

        /// <summary>
        /// colors[0] is the skin colour; it is reached over changeTime (at once when 0).
        /// </summary>
        public void TweenColor(Color[] colors, float changeTime)
        {
            graphic.DOKill();
            if (changeTime <= 0)
                graphic.color = colors[0];
            else
                graphic.DOColor(colors[0], changeTime);
        }
    }
}
