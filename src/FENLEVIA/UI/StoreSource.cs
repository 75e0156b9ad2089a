/*
 * Serializable pairing of a theme colour and an icon sprite for inspector setup.
 */
using System;
using FENLEVIA.Util;
using UnityEngine;

namespace FENLEVIA.UI
{
    [Serializable]
    public class StoreSource
    {
        public Color themeColor;
        public Sprite iconSource;
    }
}
