using System;
using UnityEngine;

namespace FENLEVIA.Sdb
{
    /// <summary>
    /// The interface colours of each UI skin (day, night).
    /// </summary>
    [CreateAssetMenu(fileName = "UISkinData", menuName = "BlockMe/UISkinData", order = 1)]
    public class UISkinData : ScriptableObject
    {
        public UISkinTypeDic uiSkins;
    }

    public enum UISkinType
    {
        Day,
        Night
    }

    // What a SkinObject colours.
    public enum UISkinObjectType
    {
        Background,
        Text
    }

    [Serializable]
    public class UISkin
    {
        public UISkinDicionary skinDic;
    }

    [Serializable]
    public class UISkinTypeDic : SerializableDictionary<UISkinType, UISkin> { }

    [Serializable]
    public class UISkinDicionary : SerializableDictionary<UISkinObjectType, Color> { }
}
