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
        /// the RawImage or the source is missing, or the subtype is not supported.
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
            if (gradTexture == null) return;
            // HideAndDontSave keeps the generated texture out of the hierarchy and out of scene
            // saves.
            gradTexture.hideFlags = HideFlags.HideAndDontSave;
            image.texture = gradTexture;
        }

        // The texture is kept out of the scene, so it goes with this component.
        void OnDestroy()
        {
            if (gradTexture != null) Destroy(gradTexture);
        }
    }
}
