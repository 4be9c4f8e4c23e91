/*
 * Extension helpers that rotate 2D vectors and read or replace the xy and zw halves of a Vector4.
 */
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Rebuilds the vector from its angle alone, so the result always has length 1. Example:
        /// (3, 0) rotated 90 degrees gives about (0, 1); a zero vector counts as angle 0.
        /// </summary>
        public static Vector2 Rotate(this Vector2 x, float degrees)
        {
            float radians = Mathf.Atan2(x.y, x.x) + degrees * Mathf.Deg2Rad;
            return new Vector2 { x = Mathf.Cos(radians), y = Mathf.Sin(radians) };
        }

        public static Vector2 GetXY(this Vector4 v4) => new Vector2(v4.x, v4.y);

        public static Vector2 GetZW(this Vector4 v4) => new Vector2(v4.z, v4.w);

        public static Vector4 SetXY(this Vector4 v4, Vector2 v2) => v4.SetXY(v2.x, v2.y);

        /// <summary>
        /// Vector4 is a struct, so the input stays untouched and a changed copy is returned.
        /// </summary>
        public static Vector4 SetXY(this Vector4 v4, float x, float y)
        {
            Vector4 n = v4;
            n.x = x;
            n.y = y;
            return n;
        }

        public static Vector4 SetZW(this Vector4 v4, Vector2 v2) => v4.SetZW(v2.x, v2.y);
        
        public static Vector4 SetZW(this Vector4 v4, float z, float w)
        {
            Vector4 n = v4;
            n.z = z;
            n.w = w;
            return n;
        }
    }
}
