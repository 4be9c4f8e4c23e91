using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public static class DJMath
    {
        /// <summary>
        /// Rounds to the nearest whole number.
        /// </summary>
        public static int Round(float value)
        {
            // Halves round to the even neighbour: 2.5 gives 2, and 3.5 gives 4.
            return Mathf.RoundToInt(value);
        }
    }
}
