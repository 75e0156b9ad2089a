/*
 * Every frame, and in edit mode too, scales a UI element down so it fits within a fraction of its
 * parent's rect. Width and height fit ratios are each capped at 1, and the smaller of the two is
 * applied uniformly, so the element never grows and keeps its aspect.
 */
using UnityEngine;


namespace ZendaTra {
    /// <summary>
	/// uGUIで見切れを防ぐようにスケーリングするスクリプト.
	/// </summary>
	[ExecuteInEditMode]
    public class Scaler : MonoBehaviour {
        /// <summary>
        /// Fraction of the parent's width the element may fill; 1 means the full width.
        /// </summary>
        public float maxWidth = 1.0f;
        public float maxHeight = 1.0f;

        void Update() {

            RectTransform thisRectTransform = GetComponent<RectTransform>();
            // With no parent RectTransform the parent size is treated as 0, which yields a scale
            // of 0 for any element with a positive size.
            RectTransform parentRectTransfomr = transform.parent != null ? transform.parent.GetComponent<RectTransform>() : null;

            //幅の比率を計算
            float widthRatio = 1.0f;
            float width = thisRectTransform.rect.width;
            float parentWidth = parentRectTransfomr != null ? parentRectTransfomr.rect.width : 0;

            // A zero or negative size skips the division and leaves the ratio at 1.
            if (width > 0)
            {
                // Example: parent width 800, maxWidth 1, width 1000 gives min(1, 800 / 1000) =
                // 0.8.
                widthRatio = Mathf.Min(1f, parentWidth * maxWidth / width);
            }

            //高さの比率を計算
            float heightRatio = 1.0f;
            float height = thisRectTransform.rect.height;
            float parentHeight = parentRectTransfomr != null ? parentRectTransfomr.rect.height : 0;

            if (height > 0)
            {
                heightRatio = Mathf.Min(1f, parentHeight * maxHeight / height);
            }
                      

            //幅と高さのうち最小値を適用
            float ratio = Mathf.Min(widthRatio, heightRatio);
            // Z stays at 1, so only the element's planar size changes.
            this.transform.localScale = new Vector3(ratio, ratio, 1f);
        }
    }
}
