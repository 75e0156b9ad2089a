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
            // All three times start at the local clock reading taken when this default is built.
            outDateTime = new SaveType<DateTime>(DateTime.Now);
            isFocusOuted = new SaveType<bool>(false);
            gameEndCount = new SaveType<int>(0);
            coinAdPopupTime = new SaveType<DateTime>(DateTime.Now);
            resetMpCoinTime = new SaveType<DateTime>(DateTime.Now);
        }
        /// <summary>
        /// The cast throws InvalidCastException for any other ISaveData. A new field needs a
        /// default above and a line here.
        /// </summary>
        public void DefaultCheck(ISaveData me)
        {
            AdInfo myInfo = (AdInfo)me;
            SaveHelper.CheckNullData(ref outDateTime, myInfo.outDateTime);
            SaveHelper.CheckNullData(ref isFocusOuted, myInfo.isFocusOuted);
            SaveHelper.CheckNullData(ref gameEndCount, myInfo.gameEndCount);
            SaveHelper.CheckNullData(ref coinAdPopupTime, myInfo.coinAdPopupTime);
            SaveHelper.CheckNullData(ref resetMpCoinTime, myInfo.resetMpCoinTime);
        }
    }
}
