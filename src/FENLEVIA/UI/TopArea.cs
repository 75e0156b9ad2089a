/*
 * Top bar during play, holding the best-score cell, the current-score cell and the adding-score
 * effect, and passing PreInit, Init and Release on to each of them. At game end, SaveBestScore
 * compares InGameData.Score with the best cell's value and, only if the score is higher, sets
 * InGameData's isBestScore and saves the high score. The pause button works only after init, while
 * the back-key manager is enabled and outside the tutorial.
 */
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA.UI
{
    public class TopArea : MPObject
    {
        [SerializeField] private ScoreCell bestScoreCell;
        [SerializeField] private ScoreCell currScoreCell;
        [SerializeField] private AddingScore _addingScore;

        public bool isBestScore
        {
            get;
            private set;
        }

        public override void PreInit()
        {
            base.PreInit();

            bestScoreCell.PreInit();
            currScoreCell.PreInit();
            _addingScore.PreInit();
        }

        public void InitTopArea(int highScore, int currScore)
        {
            base.Init();

            bestScoreCell.InitScoreCell(highScore);
            currScoreCell.InitScoreCell(currScore);
            _addingScore.Init();

            // Cleared at the start of every round, so the flag reflects only the run about to
            // begin.
            InGameData.Instance.isBestScore = false;
        }

        public void OnGameEnd()
        {
            StopAllCoroutines();
            SaveBestScore();
        }

        public void SaveBestScore()
        {
            // The comparison is strictly greater, so a score equal to the shown best is not a new
            // best; the best cell's label is not updated here.
            if (InGameData.Instance.Score > bestScoreCell.CurrScore)
            {
                InGameData.Instance.isBestScore = true;

                GameDataManager2.userInfo_Cache.highScore.val = InGameData.Instance.Score;
                Singleton<GameDataManager2>.Instance.SaveCache(DataType.UserInfo);
            }
        }

        public override void Release()
        {
            base.Release();

            bestScoreCell.Release();
            currScoreCell.Release();
            _addingScore.Release();
        }

        public void SetScore(int newScore, bool isClearLine = false, bool isShowAdding = false, int lastScore = -1)
        {
            // On a line clear the current cell is left unchanged, and only the adding effect
            // receives the score, if it was requested.
            if(!isClearLine)
                currScoreCell.SetScore(newScore);

            if (isShowAdding)
                _addingScore.SetScore(newScore, lastScore);
        }

        public void OnPressedPauseButton()
        {
            if (!isInit)
                return;

            if (!Singleton<BackKeyManager>.Instance.isEnable)
                return;

            if (InGameData.Instance.isTutorial)
                return;

            Singleton<PopupManager>.Instance.ShowPopup(PopupType.PausePopup, false);
        }
    }
}
