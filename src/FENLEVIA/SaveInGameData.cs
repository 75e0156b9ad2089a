/*
 * Serializable record of one round's progress: score, line and gauge counters, remaining change
 * items, revive and counting flags, and how the round ended.
 */
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA
{
    [System.Serializable]
    public class SaveInGameData
    {
        public int currScore;
        public int breakLineCount;
        public int specialGaugeCount;
        public int leftChangeItemCount;
        public bool isReviveRespone;
        public bool isCounting;
        public bool isCounted;
        public bool isShowBestScore;
        public GameEndState gameEndState;

        /// <summary>
        /// Returns every field to its start-of-round value. The change item count comes from the
        /// caller, and isShowBestScore starts true, unlike the other flags.
        /// </summary>
        public void ResetData(int changeItemMax)
        {
            currScore = 0;
            breakLineCount = 0;
            specialGaugeCount = 0;
            leftChangeItemCount = changeItemMax;

            isReviveRespone = false;
            isCounting = false;
            isCounted = false;
            isShowBestScore = true;
            gameEndState = GameEndState.None;
            Debug.Log("REST DAAT");
        }
    }
}
