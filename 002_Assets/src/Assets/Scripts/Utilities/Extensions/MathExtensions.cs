using UnityEngine;

namespace Assets.Scripts.Utilities.Extensions
{
    public static class MathExtensions
    {
        /// <summary>
        /// The rotation about z that points right (plus the offset) from one point towards the other
        /// </summary>
        public static Quaternion GetRotationTo(this Vector3 from, Vector3 to, float angleOffsetDeg = 0)
        {
            Vector3 direction = to - from;
            // Atan2 gives -180 to 180 degrees; from (0,0) to (0,1) is 90.
            return Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + angleOffsetDeg);
        }

        /// <summary>
        /// Maps a value from one range onto another
        /// </summary>
        public static float Map(this float value, float min0, float max0, float min1, float max1)
        {
            // Not clamped, and min0 must differ from max0: 5 from 0..10 onto 100..200 gives 150,
            // 20 gives 300.
            return min1 + (value - min0) * (max1 - min1) / (max0 - min0);
        }

        /// <summary>
        /// The number as shown to the player, with thousands separators
        /// </summary>
        public static string Display(this int value)
        {
            // N0 follows the current culture: 1234567 shows as 1,234,567 in English.
            return value.ToString("N0");
        }
    }
}
