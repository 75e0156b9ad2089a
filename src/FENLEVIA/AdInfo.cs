/*
 * Holds five saved values, each wrapped in SaveType: three timestamps, one flag and one counter.
 * GameDataManager2 builds a fresh instance as the default and, after loading a stored copy, calls
 * DefaultCheck so each field can be reconciled with that default.
 */
using System;

namespace FENLEVIA
{
    public class AdInfo : ISaveData
    {
        public SaveType<DateTime> outDateTime;
        public SaveType<bool> isFocusOuted;
        public SaveType<int> gameEndCount;
        public SaveType<DateTime> coinAdPopupTime;
        public SaveType<DateTime> resetMpCoinTime;
        //생성자에서 default값을 저장
        public AdInfo()
        {
            // DateTime.Now is read when the object is built, so a default created on first run
            // stamps all three time fields with that run's local time.
            outDateTime = new SaveType<DateTime>(DateTime.Now);
            isFocusOuted = new SaveType<bool>(false);
            gameEndCount = new SaveType<int>(0);
            coinAdPopupTime = new SaveType<DateTime>(DateTime.Now);
            resetMpCoinTime = new SaveType<DateTime>(DateTime.Now);
        }
        public void DefaultCheck(ISaveData defaultData)
        {
            // The cast assumes the caller passes an AdInfo; any other ISaveData throws
            // InvalidCastException.
            AdInfo defaultInfo = (AdInfo)defaultData;
            SaveHelper.CheckNullData(ref outDateTime, defaultInfo.outDateTime);
            SaveHelper.CheckNullData(ref isFocusOuted, defaultInfo.isFocusOuted);
            SaveHelper.CheckNullData(ref gameEndCount, defaultInfo.gameEndCount);
            SaveHelper.CheckNullData(ref coinAdPopupTime, defaultInfo.coinAdPopupTime);
            SaveHelper.CheckNullData(ref resetMpCoinTime, defaultInfo.resetMpCoinTime);
        }
    }
}
