/*
 * Applies color themes to registered UI objects and returns block sprites, colors and gradients
 * for in-game shapes. SkinObject instances register through AddSkinObject, and ChangeUISkin tweens
 * each registered one to the color its skinType has in the chosen theme, storing the choice in the
 * user record. InitSkinManager must run after GameDataManager2 has filled userInfo_Cache, because
 * it restores the saved theme from there. All block lookups use the Normal entry of skinDic,
 * indexed by shape ID.
 */
using System.Collections.Generic;
using UnityEngine;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using FENLEVIA.Logic;

namespace FENLEVIA
{
    public class SkinManager : Singleton<SkinManager>
    {
        #region Properties
        public TestDefaultSkinData skinData { get; private set; } // base 블럭 스킨 데이터
        public UISkinTypeDic uiSkinDataDic { get; private set; }
        public UISkinType CurrUiSkinType { get; private set; }
        #endregion
        #region Fields Private
        public SkinDataDictionary skinDic;
        private bool isInit = false;
        List<SkinObject> _uiSkinObjects = new List<SkinObject>();
        #endregion
        #region Init
        public void InitSkinManager()
        {
            this.skinData = SdbInstance<TestDefaultSkinData>.Get();
            this.uiSkinDataDic = SdbInstance<UISkinData>.Get().uiSkins;
            CurrUiSkinType = GameDataManager2.userInfo_Cache.uiSkinType.val;
            // saveCache is false because the value was just read from the saved record; the short
            // 0.1-second tween recolors objects registered before init.
            ChangeUISkin(CurrUiSkinType, false,0.1f);
            isInit = true;
        }
        #endregion
        #region SkinChange
        /// <summary>
        /// UISkinData에 있는 인덱스 대로 SkinObject 추가 ( SkinObject Awake에서 호출 됨 )
        /// </summary>
        public void AddSkinObject(SkinObject skinObject)
        {
            _uiSkinObjects.Add(skinObject);

            // Objects registered before init are colored only by the ChangeUISkin call in
            // InitSkinManager; later ones get the current theme at once through a zero-length
            // tween.
            if (!isInit) return;

            var currUISkin = uiSkinDataDic[CurrUiSkinType];
            var currSkinDic = currUISkin.skinDic;
            SetToSkinObject(skinObject, currUISkin, currSkinDic, 0.0f);
        }
        /// <summary>
        /// UISkinData에 있는 UISkin 프리셋 대로 스킨 객체 Color 변경
        /// </summary>
        public void ChangeUISkin(UISkinType uISkinType, bool saveCache = true, float changeTime = 0.2f)
        {
            this.CurrUiSkinType = uISkinType;
            var currUISkin = uiSkinDataDic[uISkinType];
            var currSkinDic = currUISkin.skinDic;
            foreach (var skinObject in _uiSkinObjects)
            {
                SetToSkinObject(skinObject, currUISkin, currSkinDic, changeTime);
            }
            // The cache is updated even when saveCache is false, so the next SaveCache of UserInfo
            // from anywhere persists the theme.
            GameDataManager2.userInfo_Cache.uiSkinType.val = uISkinType;
            if (saveCache)
                GameDataManager2.Instance.SaveCache(DataType.UserInfo);
        }
        /// <summary>
        /// Day, Night Toggle
        /// </summary>
        public void ChangeDayAndNight()
        {
            // Any theme other than Day or Night is left unchanged.
            if (CurrUiSkinType == UISkinType.Day)
                ChangeUISkin(UISkinType.Night);
            else if (CurrUiSkinType == UISkinType.Night)
                ChangeUISkin(UISkinType.Day);
        }

        private void SetToSkinObject(SkinObject skinObject, UISkin currUISkin, UISkinDicionary currSkinDic, float changeTime = 0.2f)
        {
            Color[] colors = new Color[2];
            // Only colors[0] is filled, from the theme's entry for this object's skinType;
            // colors[1] stays default(Color).
            colors[0] = currSkinDic[skinObject.skinType];
            skinObject.TweenColor(colors, changeTime);
        }
        #endregion

        #region 인게임 블럭 스킨 데이터
        public Sprite GetBlockSkin(OnBlockType blockType, int shapeID)
        {
            switch (blockType)
            {
                case OnBlockType.NormalBlock:
                    return this.skinDic[SkinType.Normal].normalSkins[shapeID];
                case OnBlockType.BoomBlock:
                    return this.skinDic[SkinType.Normal].boomSkins[shapeID];
                case OnBlockType.LayerBlock2:
                    return this.skinDic[SkinType.Normal].layer2Skins[shapeID];
                case OnBlockType.BoomRangeBlock:
                    return this.skinDic[SkinType.Normal].boomRangeSkins[shapeID];
                default:
                    // Block types without a sprite set return null, so callers must handle a
                    // missing sprite.
                    return null;
            }
        }

        public Sprite GetBoomFadeSkin(int shapeId)
        {
            return this.skinDic[SkinType.Normal].boomFadeSkins[shapeId];
        }
        public Color GetScoreBGSkin(int shapeId)
        {
            return this.skinDic[SkinType.Normal].scoreSkin[shapeId];
        }

        public Sprite GetBoomLightSkin(int shapeId)
        {
            return this.skinDic[SkinType.Normal].boomLightSkins[shapeId];
        }
        #endregion

        public Color GetUISkinColor(UISkinObjectType skinObjType)
        {
            return uiSkinDataDic[CurrUiSkinType].skinDic[skinObjType];
        }
        public CustomGradient GetGradient(int shapeID)
        {
            return this.skinData.ShapeGradient[shapeID];
        }
    }
}
