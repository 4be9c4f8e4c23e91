using UnityEngine;

namespace Assets.Scripts.Utilities.Extensions
{
    /// <summary>
    /// Color is a struct, so each setter changes a copy and leaves the caller's value as it was.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// The same colour with one channel replaced
        /// </summary>
        public static Color SetR(this Color color, float r) { color.r = r; return color; }

        public static Color SetG(this Color color, float g) { color.g = g; return color; }

        public static Color SetB(this Color color, float b) { color.b = b; return color; }

        public static Color SetA(this Color color, float a) { color.a = a; return color; }

        /// <summary>
        /// How far apart two colours are, from 0 (the same) to 1 (opposite in every channel)
        /// </summary>
        public static float Difference01(this Color a, Color b)
        {
            // Mean of the four channel gaps; opaque black against opaque white gives (1+1+1+0)/4 =
            // 0.75.
            return (Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) + Mathf.Abs(a.a - b.a)) / 4f;
        }
    }
}
