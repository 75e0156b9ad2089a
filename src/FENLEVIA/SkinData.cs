/*
 * Serializable set of sprite arrays and score colors that make up one visual skin, looked up by
 * SkinType.
 */
using UnityEngine;

namespace FENLEVIA
{
    [System.Serializable]
    public class SkinData
    {
        public Sprite[] normalSkins;
        public Sprite[] boomSkins;
        public Sprite[] layer2Skins;
        public Sprite[] boomRangeSkins;
        public Sprite[] boomFadeSkins;
        public Sprite[] boomLightSkins;
        public Color[] scoreSkin;
    }
}
