using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    /// <summary>
    /// The scene's coin display. A popup that changes coins brings it in front of its dimming and
    /// puts it back when it closes.
    /// </summary>
    public class CoinArea : MonoBehaviour
    {
        [SerializeField] private Text coinText;

        private int shownValue;
        private Tween countTween;
        private Transform oriParent;
        private int oriSiblingIdx;

        public void ShowCurrentValue()
        {
            SetValue(GameDataManager2.userInfo_Cache.coin.val);
        }

        private void SetValue(int value)
        {
            shownValue = value;
            coinText.text = value.ToString();
        }

        /// <summary>
        /// CountUp counts from the shown value to newValue over changeTime; OncePunchScale shows
        /// it at once with a punch.
        /// </summary>
        public void ChangeGoodsValue(int newValue, GoodsChangeType changeType, float changeTime)
        {
            if (countTween != null)
                countTween.Kill();
            coinText.transform.DOComplete();
            switch (changeType)
            {
                case GoodsChangeType.CountUp:
                    countTween = DOTween.To(() => shownValue, SetValue, newValue, changeTime);
                    break;
                case GoodsChangeType.OncePunchScale:
                    SetValue(newValue);
                    coinText.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), changeTime, 2, 0);
                    break;
            }
        }

        /// <summary>
        /// Moves under the popup's coin parent, keeping its place on screen; isRefresh shows the
        /// saved coins at once (a popup that counts up later passes false).
        /// </summary>
        public void SetFrontPopup(Transform frontParent, SceneType sceneType, bool isRefresh, bool worldPositionStays)
        {
            oriParent = transform.parent;
            oriSiblingIdx = transform.GetSiblingIndex();
            transform.SetParent(frontParent, worldPositionStays);
            if (isRefresh)
                ShowCurrentValue();
        }

        public void ReturnParent()
        {
            if (oriParent == null)
                return;
            transform.SetParent(oriParent, true);
            transform.SetSiblingIndex(oriSiblingIdx);
            oriParent = null;
        }
    }

    public enum GoodsChangeType
    {
        CountUp,
        OncePunchScale
    }
}
