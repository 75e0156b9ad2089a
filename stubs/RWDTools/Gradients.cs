// Stand-in for the RWDTools gradient assets and GradientToolUtility (RWDTools): textures made from a gradient's colours.
using UnityEngine;

namespace RWDTools
{
    public abstract class GTGradient : ScriptableObject
    {
    }

    /// <summary>Left to right from startColor to endColor.</summary>
    public class GTLinearGradient : GTGradient
    {
        public Color startColor;
        public Color endColor;
    }

    /// <summary>A colour at each corner, blended between them.</summary>
    public class GTQuadGradient : GTGradient
    {
        public Color bottomLeft;
        public Color bottomRight;
        public Color topLeft;
        public Color topRight;
    }

    /// <summary>From innerColor at the centre to outerColor at the edge.</summary>
    public class GTRadialGradient : GTGradient
    {
        public Color innerColor;
        public Color outerColor;
    }

    public static class GradientToolUtility
    {
        private const int Size = 16;

        public static Texture2D GenerateLinearGradientTexture(GTLinearGradient gradient)
        {
            return Build((u, v) => Color.Lerp(gradient.startColor, gradient.endColor, u));
        }

        public static Texture2D GenerateQuadGradientTexture(GTQuadGradient gradient)
        {
            return Build((u, v) => Color.Lerp(Color.Lerp(gradient.bottomLeft, gradient.bottomRight, u),
                Color.Lerp(gradient.topLeft, gradient.topRight, u), v));
        }

        public static Texture2D GenerateRadialGradientTexture(GTRadialGradient gradient)
        {
            return Build((u, v) => Color.Lerp(gradient.innerColor, gradient.outerColor,
                Mathf.Clamp01(2f * Mathf.Sqrt((u - 0.5f) * (u - 0.5f) + (v - 0.5f) * (v - 0.5f)))));
        }

        /// <summary>A Size x Size texture; colourAt gets the pixel's place from 0 to 1 on each axis.</summary>
        private static Texture2D Build(System.Func<float, float, Color> colourAt)
        {
            var texture = new Texture2D(Size, Size);
            for (int y = 0; y < Size; y++)
            {
                for (int x = 0; x < Size; x++)
                {
                    texture.SetPixel(x, y, colourAt(x / (Size - 1f), y / (Size - 1f)));
                }
            }
            texture.Apply();
            return texture;
        }
    }
}
