/*
 * Numeric helpers for float and int: sign, linear range remapping, inclusive range checks and
 * squaring.
 */
using UnityEngine;

namespace RalneVia.Utils
{
	public static class NumberExtensions
	{
		/// <summary>
		/// Zero counts as positive and returns 1. Only values below zero give -1.
		/// </summary>
		public static int Sign(this float a)
		{
			if (a < 0f) return -1;
			return 1;
		}

		/// <summary>
		/// Linear remap from one range to another. For example, 5 from 0..10 to 100..200 gives 150.
		/// Values outside the source range extrapolate, and min0 equal to max0 divides by zero.
		/// </summary>
		public static float Map(this float a, float min0, float max0, float min1, float max1)
		{
			return ((a - min0) * (max1 - min1) / (max0 - min0)) + min1;
		}

		public static float Map(this int a, float min0, float max0, float min1, float max1)
		{
			return ((a - min0) * (max1 - min1) / (max0 - min0)) + min1;
		}

		/// <summary>
		/// Both bounds are inclusive, so min and max themselves count as inside.
		/// </summary>
		public static bool Between(this float a, float min, float max)
		{
			return a >= min && a <= max;
		}

		public static bool Between(this int a, int min, int max)
		{
			return a >= min && a <= max;
		}

		public static float Sqr(this float x)
		{
			return x * x;
		}

		/// <summary>
		/// Results beyond int range are not detected here.
		/// </summary>
		public static int Sqr(this int x)
		{
			return x * x;
		}
	}
}
