using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Base;

namespace FENLEVIA.Util
{
    //UnityEngine의 Gradient와 리턴되는 값이 달라 사용
    [RequireComponent(typeof(RawImage))]
    public class RuntimeGradient : MPObject
    {
        /// <summary>
        /// Builds a texture once at init from the assigned gradient subtype. It does nothing when
        /// the RawImage or the source is missing.
        /// </summary>
        [SerializeField] RWDTools.GTGradient source;
        Texture2D gradTexture;

        public override void PreInit()
        {
            base.PreInit();
            RawImage image = GetComponent<RawImage>();
            if (image == null || source == null) return;
            //스플릿 그라디언트 not support
            if (source is RWDTools.GTLinearGradient) gradTexture = RWDTools.GradientToolUtility.GenerateLinearGradientTexture(((RWDTools.GTLinearGradient)source));
            if (source is RWDTools.GTQuadGradient) gradTexture = RWDTools.GradientToolUtility.GenerateQuadGradientTexture(((RWDTools.GTQuadGradient)source));
            if (source is RWDTools.GTRadialGradient) gradTexture = RWDTools.GradientToolUtility.GenerateRadialGradientTexture(((RWDTools.GTRadialGradient)source));
            // HideAndDontSave keeps the generated texture out of the hierarchy and out of scene
            // saves.
            gradTexture.hideFlags = HideFlags.HideAndDontSave;
            image.texture = gradTexture;
        }
    }
}
