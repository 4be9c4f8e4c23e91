using UnityEngine;

namespace Assets.Scripts.Utilities.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// How far apart two colours are, from 0 (the same) to 1 (opposite in every channel)
        /// </summary>
        public static float Difference01(this Color a, Color b)
        {
            return (Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) + Mathf.Abs(a.a - b.a)) / 4f;
        }
    }
}
