/*
 * Holds the player's saved progress and preferences: coin and star amounts, best score, an ID
 * list, sound switches, several first-time flags, daily popup state, UI theme and one more flag.
 * GameDataManager2 builds the default from the starting coin and star amounts and stores the
 * object as JSON. DefaultCheck reconciles a loaded record field by field with that default.
 */
using System;
using System.Collections.Generic;

namespace FENLEVIA
{
    [Serializable]
    public class UserInfo : ISaveData
    {
        public SaveType<int> coin;
        public SaveType<int> star;
        public SaveType<int> highScore;
        public List<int> unblockIdList;
        public UserSoundInfo userSoundInfo;
        public SaveType<bool> isItemUseFirst;
        public SaveType<bool> isFirstTutorial;
        public SaveType<bool> isRemoveAd;
        public SaveType<bool> isFirstUseItem;
        public SaveType<int> lastDailyPopupDayOfYear;//DayOfYear은 년도의 몇번째 날인지 출력해주는 함수
        public SaveType<int> dailyRewardProgress;
        public SaveType<Sdb.UISkinType> uiSkinType;
        public SaveType<bool> isPlayServiceFailed;


        //생성자에서 default값 저장
        public UserInfo() { }
        public UserInfo(int startCoin, int startStar)
        {
            coin = new SaveType<int>(startCoin);
            star = new SaveType<int>(startStar);
            highScore = new SaveType<int>(0);
            unblockIdList = new List<int>();
            // Music and effects both start switched on.
            userSoundInfo = new UserSoundInfo(true, true);
            isItemUseFirst = new SaveType<bool>(true);
            isFirstTutorial = new SaveType<bool>(true);
            isRemoveAd = new SaveType<bool>(false);
            isFirstUseItem = new SaveType<bool>(true);
            // -1 lies outside the 1 to 366 range of DateTime.DayOfYear, so it matches no real day
            // before the first daily popup is shown.
            lastDailyPopupDayOfYear = new SaveType<int>(-1);
            dailyRewardProgress = new SaveType<int>(0);
            uiSkinType = new SaveType<Sdb.UISkinType>(Sdb.UISkinType.Day);
            isPlayServiceFailed = new SaveType<bool>(false);
        }
        public void DefaultCheck(ISaveData defaultData)
        {
            // defaultData must be a UserInfo, or the cast throws InvalidCastException.
            UserInfo defaultInfo = (UserInfo)defaultData;
            SaveHelper.CheckNullData(ref coin, defaultInfo.coin);
            SaveHelper.CheckNullData(ref star, defaultInfo.star);
            SaveHelper.CheckNullData(ref highScore, defaultInfo.highScore);
            SaveHelper.CheckNullData(ref unblockIdList, defaultInfo.unblockIdList);
            SaveHelper.CheckNullData(ref userSoundInfo, defaultInfo.userSoundInfo);
            SaveHelper.CheckNullData(ref isItemUseFirst, defaultInfo.isItemUseFirst);
            SaveHelper.CheckNullData(ref isFirstTutorial, defaultInfo.isFirstTutorial);
            SaveHelper.CheckNullData(ref isRemoveAd, defaultInfo.isRemoveAd);
            SaveHelper.CheckNullData(ref isFirstUseItem, defaultInfo.isFirstUseItem);
            SaveHelper.CheckNullData(ref lastDailyPopupDayOfYear, defaultInfo.lastDailyPopupDayOfYear);
            SaveHelper.CheckNullData(ref dailyRewardProgress, defaultInfo.dailyRewardProgress);
            SaveHelper.CheckNullData(ref uiSkinType, defaultInfo.uiSkinType);
            SaveHelper.CheckNullData(ref isPlayServiceFailed, defaultInfo.isPlayServiceFailed);
        }
    }
}
