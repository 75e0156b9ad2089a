using System;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// The running round's state: score, cleared lines, gauge, change charges and end state. It
    /// lives on an object of the scene, so a new scene starts from a fresh one. ResetInGameData
    /// loads it from a SaveInGameData and GetSaveInGameData writes it back.
    /// </summary>
    public class InGameData : Singleton<InGameData>
    {
        public Action<int> OnNotifyChangedBreakLine;
        public Action<int, bool> OnNotifyChangedSpecialGaugeCount;
        public Action OnNotifyChangedChangeCount;

        public int Score { get; private set; }
        // The score the score cell shows; it catches up after each clear animation.
        public int lastScore;
        // The line score of the last clear, shown by the score popup.
        public int ShowAddScore { get; set; }
        // Extra wait at the end of a clear animation, while the gauge plays.
        public float SpecialDelay { get; set; }

        public int CurChangeCount { get; set; }
        public int specialGaugeCount;
        public GameEndState gameEndState;

        public bool isReviveRespone;
        public bool isCounting;
        public bool isCounted;
        public bool isShowBestScore;
        public bool isBestScore;
        public bool isTutorial;

        public int lastLandBlockId;
        public int unlockShowShapeID;
        public int currTutoRotateCnt;

        private int breakLineCount;
        private GameScoreSetting scoreSetting;
        private TopArea topArea;
        private int interIntervalStart;
        private int interInterval;
        private int nextInterLine;

        public int BreakLineCount
        {
            get { return breakLineCount; }
            set
            {
                breakLineCount = value;
                OnNotifyChangedBreakLine?.Invoke(breakLineCount);
            }
        }

        public int SpecialGaugeCount
        {
            get { return specialGaugeCount; }
            set
            {
                specialGaugeCount = value;
                OnNotifyChangedSpecialGaugeCount?.Invoke(specialGaugeCount, true);
            }
        }

        /// <summary>
        /// interIntervalStart: cleared lines before the first in-round interstitial; interInterval:
        /// lines between the next ones. 0 or less turns them off.
        /// </summary>
        public void PreInitInGameData(GameScoreSetting scoreSetting, TopArea topArea, int interIntervalStart, int interInterval)
        {
            this.scoreSetting = scoreSetting;
            this.topArea = topArea;
            this.interIntervalStart = interIntervalStart;
            this.interInterval = interInterval;
        }

        public void ResetInGameData(SaveInGameData data)
        {
            Score = data.currScore;
            lastScore = data.currScore;
            breakLineCount = data.breakLineCount;
            specialGaugeCount = data.specialGaugeCount;
            CurChangeCount = data.leftChangeItemCount;
            isReviveRespone = data.isReviveRespone;
            isCounting = data.isCounting;
            isCounted = data.isCounted;
            isShowBestScore = data.isShowBestScore;
            gameEndState = data.gameEndState;
            ShowAddScore = 0;
            SpecialDelay = 0f;

            nextInterLine = interIntervalStart;
            while (interInterval > 0 && nextInterLine <= breakLineCount)
                nextInterLine += interInterval;
        }

        public SaveInGameData GetSaveInGameData()
        {
            SaveInGameData data = new SaveInGameData();
            data.currScore = Score;
            data.breakLineCount = breakLineCount;
            data.specialGaugeCount = specialGaugeCount;
            data.leftChangeItemCount = CurChangeCount;
            data.isReviveRespone = isReviveRespone;
            data.isCounting = isCounting;
            data.isCounted = isCounted;
            data.isShowBestScore = isShowBestScore;
            data.gameEndState = gameEndState;
            return data;
        }

        /// <summary>
        /// Landed blocks score spawnBlockScore each. Without a line clear the score cell shows the
        /// new score at once; with one, it waits for the clear animation.
        /// </summary>
        public void AddScoreBlock(int blockCount, bool isLineClear)
        {
            Score += blockCount * scoreSetting.spawnBlockScore;
            topArea.SetScore(Score, isLineClear);
            if (!isLineClear)
                lastScore = Score;
        }

        /// <summary>
        /// A clear scores breakLineScores[n - 1] for n lines, each special block that went off
        /// counting as one more line (past the table's end, its last entry). Cleared lines add to
        /// the line count and fill the gauge; outside the tutorial they make interstitials due.
        /// </summary>
        public void AddScoreLine(int lineCount, int specialCount)
        {
            int[] scores = scoreSetting.breakLineScores;
            int idx = Mathf.Clamp(lineCount + specialCount, 1, scores.Length) - 1;
            ShowAddScore = scores[idx];
            Score += ShowAddScore;

            BreakLineCount += lineCount;
            SpecialGaugeCount += lineCount;

            if (!isTutorial && interIntervalStart > 0 && interInterval > 0 && breakLineCount >= nextInterLine)
            {
                while (nextInterLine <= breakLineCount)
                    nextInterLine += interInterval;
                Singleton<InGameController>.Instance.WillInterShowIngame = true;
            }
        }
    }
}
