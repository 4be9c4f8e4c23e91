/*
 * Copies of 2D and 3D vectors with one coordinate replaced, for one-line edits.
 */
using UnityEngine;

namespace Assets.Scripts.Utilities.Extensions
{
    public static class VectorExtensions
    {
        public static Vector2 SetX(this Vector2 vector, float x)
        {
            // The vector is a struct passed by value, so only the returned copy changes, never the
            // caller's variable.
            vector.x = x;
            return vector;
        }

        public static Vector3 SetX(this Vector3 vector, float x)
        {
            vector.x = x;
            return vector;
        }

        public static Vector2 SetY(this Vector2 vector, float y)
        {
            vector.y = y;
            return vector;
        }

        public static Vector3 SetY(this Vector3 vector, float y)
        {
            vector.y = y;
            return vector;
        }
    }
}
