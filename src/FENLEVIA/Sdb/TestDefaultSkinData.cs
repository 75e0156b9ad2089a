using System;
using UnityEngine;

namespace FENLEVIA.Sdb
{
    /// <summary>
    /// Block colours per shape id: a flat colour and a gradient for the particles.
    /// </summary>
    [CreateAssetMenu(fileName = "TestDefaultSkinData", menuName = "BlockMe/TestDefaultSkinData", order = 1)]
    public class TestDefaultSkinData : ScriptableObject
    {
        public Color[] ShapeColors;
        public CustomGradient[] ShapeGradient;
    }

    [Serializable]
    public class CustomGradient
    {
        public Color startColor;
        public Color endColor;
    }
}
