/*
 * Inspector-serializable map from each SkinType to its SkinData.
 */
using FENLEVIA.Util;
using System;
using UnityEngine;

namespace FENLEVIA
{
        [Serializable]
        public class SkinDataDictionary : SerializableDictionary<SkinType, SkinData> { }
}
