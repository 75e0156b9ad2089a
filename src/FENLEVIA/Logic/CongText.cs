/*
 * ShowCongText is a coroutine that the caller yields on. It picks one of the two text objects,
 * plays its sound, scales it up from zero and then switches it off. HideTexts is shared by
 * PreInit, Release and every show, so no tween or text stays on from before.
 */
using System.Collections;
using DG.Tweening;
using FENLEVIA.Base;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// The praise over the board: a common one (many lines, a special block, a cleared board) and
    /// the best-score one. It pops in, stays a moment and hides.
    /// </summary>
    public class CongText : MPObject
    {
        [SerializeField] private GameObject commonText;
        [SerializeField] private GameObject highScoreText;

        public override void PreInit()
        {
            base.PreInit();
            HideTexts();
        }

        public IEnumerator ShowCongText(CongTextType congTextType)
        {
            // None yields nothing at all: no sound plays, and a text that is still showing is left
            // alone.
            if (congTextType == CongTextType.None)
                yield break;

            // Hiding first kills any running scale tween and switches off the other text, so a
            // show started while one is up shows only the new one.
            HideTexts();
            bool isHighScore = congTextType == CongTextType.HighScore;
            GameObject text = isHighScore ? highScoreText : commonText;
            Singleton<SoundManager>.Instance.PlayEffect(isHighScore ? EffectSound.HighScoreText : EffectSound.Congratulate);

            text.SetActive(true);
            // Starting from zero lets OutBack grow it to 1 with a slight overshoot. The whole show
            // takes about 0.3 + 1 = 1.3 s before the caller resumes.
            text.transform.localScale = Vector3.zero;
            yield return text.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
            yield return new WaitForSeconds(1f);
            text.SetActive(false);
        }

        public override void Release()
        {
            base.Release();
            HideTexts();
        }

        private void HideTexts()
        {
            commonText.transform.DOKill();
            highScoreText.transform.DOKill();
            commonText.SetActive(false);
            highScoreText.SetActive(false);
        }
    }
}
