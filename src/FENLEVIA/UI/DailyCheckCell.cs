using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    public class DailyCheckCellData
    {
        public int dayCount;
        public int dayReward;
        public bool isLastCell;
    }

    /// <summary>
    /// One day of the daily reward: its day and coins, greyed until reached, marked once claimed.
    /// </summary>
    public class DailyCheckCell : MonoBehaviour
    {
        [SerializeField] private Text dayText;
        [SerializeField] private Text rewardText;
        [SerializeField] private CanvasGroup group;
        [SerializeField] private Image markImage;
        [SerializeField] private ParticleSystem particle;

        public void PreInitCell(DailyCheckCellData data)
        {
            dayText.text = data.dayCount.ToString();
            rewardText.text = data.dayReward.ToString();
        }

        /// <summary>
        /// Days reached show bright and marked.
        /// </summary>
        public void SetEnableCell(bool isEnable)
        {
            group.alpha = isEnable ? 1f : 0.5f;
            SetMark(isEnable);
        }

        public void SetMark(bool isOn)
        {
            markImage.transform.DOKill();
            markImage.transform.localScale = Vector3.one;
            markImage.enabled = isOn;
        }

        public void PlayParticle()
        {
            particle.Play();
        }

        /// <summary>
        /// The mark stamps down from twice its size over time.
        /// </summary>
        public void EnableMarkWithAnimation(float time)
        {
            markImage.enabled = true;
            markImage.transform.localScale = Vector3.one * 2f;
            markImage.transform.DOScale(1f, time).SetEase(Ease.InQuad);
        }
    }
}
