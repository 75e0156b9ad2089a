/*
 * Score display cell whose label always shows CurrScore. SetScore stops any running tween on the
 * label and resets its scale. For non-best cells with a positive score, it then plays a 1.5x pop
 * that settles back to 1. AddScore is SetScore applied to the sum. PreInit must run before any
 * score call, because it caches the label's transform.
 */
using UnityEngine;
using UnityEngine.UI;
using FENLEVIA.Base;
using FENLEVIA.Util;
using DG.Tweening;

namespace FENLEVIA.UI
{
    public class ScoreCell : MPObject
    {
        [SerializeField] private Text scoreText;
        [SerializeField] private bool isBest;

        private Transform scoreTextTrs;

        private int currScore;
        public int CurrScore
        {
            get
            {
                return currScore;
            }

            set
            {
                currScore = value;
                scoreText.text = currScore.ToString();
            }
        }

        public override void PreInit()
        {
            base.PreInit();

            scoreTextTrs = scoreText.transform;
        }

        public void InitScoreCell(int score)
        {
            base.Init();

            SetScore(score);
        }

        public override void Release()
        {
            base.Release();
            // Only the label is cleared; currScore keeps its old value until InitScoreCell sets it
            // again.
            scoreText.text = "0";
        }

        public void AddScore(int addScore)
        {
            SetScore(CurrScore + addScore);
        }

        public void SetScore(int newScore)
        {
            float punch = 1.5f;


            CurrScore = newScore;
            GameUtil.DoTweenStop(scoreTextTrs);
            scoreTextTrs.localScale = Vector3.one;

            if (!isBest && newScore > 0)
            {
                scoreTextTrs.DOScale(punch, 0.15f).OnComplete(() =>
                {
                    scoreTextTrs.DOScale(1, 0.3f);
                });
            }
        }
    }
}
