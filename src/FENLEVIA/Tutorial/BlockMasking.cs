/*
 * Shows a tutorial highlight made of a shadow image and a guide line image, both picked by the
 * same index and placed at one spot. Showing turns on the object and both images, while hiding and
 * releasing turn them off again.
 */
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Util;
using FENLEVIA.Sdb;
using FENLEVIA.Base;
using DG.Tweening;

namespace FENLEVIA.Tutorial
{
    public class BlockMasking : MPObject
    {
        [SerializeField]
        private Image blockMaskImage; // 그림자 마스킹 이미지

        [SerializeField]
        private Image guideLineImage; // 안내선 이미지
        
        /// <summary>
        /// Indexed in step with guideLineSprs, so both arrays need an entry for every index passed
        /// to ShowBlockMask.
        /// </summary>
        [SerializeField]
        private Sprite[] blockShadowSprs;

        [SerializeField]
        private Sprite[] guideLineSprs;

        public override void Init()
        {
            SetEnalbeMaskingObjs(false);
        }

        public override void Release()
        {
            base.Release();
            gameObject.SetActive(false);
        }

        public void ShowBlockMask(Vector2 spawnPos, int idx)
        {
            gameObject.SetActive(true);
            SetEnalbeMaskingObjs(true);
            blockMaskImage.sprite = blockShadowSprs[idx];
            guideLineImage.sprite = guideLineSprs[idx];

            // Resizes each image to its new sprite's native size, so no rect size carries over
            // from an earlier index.
            blockMaskImage.SetNativeSize();
            guideLineImage.SetNativeSize();

            blockMaskImage.transform.localPosition = spawnPos;
            guideLineImage.transform.localPosition = spawnPos;
        }

        public void HideBlockMask()
        {
            SetEnalbeMaskingObjs(false);
            gameObject.SetActive(false);
        }

        public void SetEnalbeMaskingObjs(bool enable)
        {
            blockMaskImage.gameObject.SetActive(enable);
            guideLineImage.gameObject.SetActive(enable);
        }

        public void SetPositionmaskingObjs(Vector2 pos)
        {

        }
    }
}
