/*
 * Offers absolute value and integer rounding helpers.
 */
using System;

namespace HeliumMetagame.Util
{
    public static class MathI
    {
        public static float Abs(float x) { if (x < 0) { return -x; } return x; }
        public static double Abs(double x) { if (x < 0) { return -x; } return x; }
        /// <summary>
        /// For int.MinValue the negation overflows and returns int.MinValue unchanged.
        /// </summary>
        public static int Abs(int x) { if (x < 0) { return -x; } return x; }

        public static int Round(float f)
        {

            // Math.Round rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
            return (int)Math.Round(f);
        }
        public static int Round(double f)
        {
            return (int)Math.Round(f);
        }

        public static int Ceiling(double f)
        {
            return (int)Math.Ceiling(f);
        }
    }
}
