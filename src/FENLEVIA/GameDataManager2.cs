/*
 * Loads and saves the game's persistent records through PlayerPrefs, one JSON string per DataType,
 * keyed by the enum name. InitGameDataManager2 must run before anything reads the static caches.
 * It may wipe PlayerPrefs, then fills userInfo_Cache and adInfo_Cache through InitData, which
 * either loads and reconciles stored data or writes the default. Other managers change cache
 * fields in place and call SaveCache to persist the whole record.
 */
using UnityEngine;
using FENLEVIA.Util;
using FENLEVIA.Sdb;

namespace FENLEVIA
{
    public class GameDataManager2 : Singleton<GameDataManager2>
    {
        #region Properties
        public bool IsFirstAccess { get; private set; }
        #endregion

        #region fieldsDataCache
        public static UserInfo userInfo_Cache;
        public static AdInfo adInfo_Cache;
        #endregion

        #region Init
        public void InitGameDataManager2()
        {
            var commonSetting = SdbInstance<CommonSetting>.Get();
            if (commonSetting.isReset)
                PlayerPrefs.DeleteAll();

            GameSituation currGameSituation = new GameSituation();
            currGameSituation.ResetGameSituation(5);
            // This is checked before InitData runs because InitData writes the UserInfo key on a
            // first run; reading it afterwards would always report a returning player.
            IsFirstAccess = !PlayerPrefs.HasKey(DataType.UserInfo.ToString());
            UserInfo defaultUserInfo = new UserInfo(commonSetting.beginCoin, commonSetting.beginStar);
            userInfo_Cache = InitData(DataType.UserInfo, defaultUserInfo);
            AdInfo defaultAdInfo = new AdInfo();
            adInfo_Cache = InitData(DataType.AdInfo, defaultAdInfo);
        }
        #endregion
        #region Save and Load
        public void SaveCache(DataType dataType)
        {
            // 각각의 DataType별로 관리하며 저장
            switch (dataType)
            {
                case DataType.UserInfo:
                    SaveDataToJson(dataType, userInfo_Cache);
                    break;
                case DataType.AdInfo:
                    SaveDataToJson(dataType, adInfo_Cache);
                    break;
                // DataTypes other than these two are ignored and nothing is written.
                default:
                    break;
            }
        }
        public T InitData<T>(DataType dataType, T defaultT) where T : ISaveData
        {
            //지정한 dataType의 데이터가 없으면 함수의 인자인
            //defaultT를 PlayerPrefs에 저장하고 반환
            string dataTypeStr = dataType.ToString();
            if (PlayerPrefs.HasKey(dataTypeStr))
            {
                T data = LoadDataFromJson(dataType, defaultT);
                // DefaultCheck hands each loaded field to SaveHelper together with the matching
                // field of defaultT, reconciling an older stored record with the current default
                // shape.
                data.DefaultCheck(defaultT);
                return data;
            }
            else
            {
                // On first run the default is written immediately, so the key exists on the next
                // launch, and the same instance becomes the live cache that SaveCache later
                // writes.
                SaveDataToJson(dataType, defaultT);
                return defaultT;
            }
        }
        public void SaveDataToJson<T>(DataType dataType, T data)
        {
            string jsonData = FastJson.Serialize(data);
            PlayerPrefs.SetString(dataType.ToString(), jsonData);
            // PlayerPrefs.Save writes to disk on every call instead of waiting for the application
            // to quit.
            PlayerPrefs.Save();
        }
        public T LoadDataFromJson<T>(DataType dataType, T defualtT)
        {
            if (!PlayerPrefs.HasKey(dataType.ToString()))
                throw new UnityException($"DataType: {dataType.ToString()}is Not Initailize!!");

            // The HasKey guard above means the "NULL" fallback is not reached in normal flow.
            string jsonData = PlayerPrefs.GetString(dataType.ToString(), "NULL");
            return FastJson.Deserialize<T>(jsonData);
        }
        #endregion
    }
}
