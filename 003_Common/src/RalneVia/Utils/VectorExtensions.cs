/*
 * Vector2 and Vector3 helpers for tolerance comparison, component products, directions and squared
 * distances. Mixed overloads convert Vector2 to Vector3 with z = 0, except FastCompare, which
 * compares only x and y.
 */
using System;
using UnityEngine;

namespace RalneVia.Utils
{
	public static class VectorExtensions
	{
		/// <summary>
		/// Tolerance is per axis and strict, not a Euclidean distance. For example, (0,0) and
		/// (0.009,0.009) match with the default 0.01, while a 0.01 difference on one axis does not.
		/// </summary>
		public static bool FastCompare(this Vector2 x, Vector2 y, float buffer = 0.01f)
		{
			bool result = Math.Abs(x.x - y.x) < buffer;
			result &= Math.Abs(x.y - y.y) < buffer;
			return result;
		}

		public static bool FastCompare(this Vector3 x, Vector3 y, float buffer = 0.01f)
		{
			bool result =  Math.Abs(x.x - y.x) < buffer;
			result &= Math.Abs(x.y - y.y) < buffer;
			result &= Math.Abs(x.z - y.z) < buffer;
			return result;
		}

		/// <summary>
		/// Mixed-type versions ignore z entirely and have no default buffer.
		/// </summary>
		public static bool FastCompare(this Vector2 x, Vector3 y, float buffer)
		{
			bool result =  Math.Abs(x.x - y.x) < buffer;
			result &= Math.Abs(x.y - y.y) < buffer;
			return result;
		}

		public static bool FastCompare(this Vector3 x, Vector2 y, float buffer)
		{
			bool result =  Math.Abs(x.x - y.x) < buffer;
			result &= Math.Abs(x.y - y.y) < buffer;
			return result;
		}

		/// <summary>
		/// Product of the components, which is an area for Vector2. A negative component makes the
		/// result negative.
		/// </summary>
		public static float GetVolume(this Vector2 x)
		{
			return x.x * x.y;
		}

		public static float GetVolume(this Vector3 x)
		{
			return x.x * x.y * x.z;
		}

		/// <summary>
		/// Unit vector pointing from x toward y. Unity's normalized returns a zero vector when the
		/// points coincide.
		/// </summary>
		public static Vector2 GetDirectionTo(this Vector2 x, Vector2 y)
		{
			return (y - x).normalized;
		}

		public static Vector3 GetDirectionTo(this Vector3 x, Vector3 y)
		{
			return (y - x).normalized;
		}

		public static Vector3 GetDirectionTo(this Vector3 x, Vector2 y)
		{
			return ((Vector3)y - x).normalized;
		}

		public static Vector3 GetDirectionTo(this Vector2 x, Vector3 y)
		{
			return (y - (Vector3)x).normalized;
		}

		/// <summary>
		/// Squared length avoids a square root, so compare the result against a squared threshold,
		/// such as 4 for a distance of 2.
		/// </summary>
		public static float SqrDistance(this Vector3 x, Vector3 y)
		{
			return (x - y).sqrMagnitude;
		}

		public static float SqrDistance(this Vector2 x, Vector2 y)
		{
			return (x - y).sqrMagnitude;
		}

		/// <summary>
		/// The Vector2 is treated as having z = 0, so the Vector3's z still contributes, unlike the
		/// mixed FastCompare.
		/// </summary>
		public static float SqrDistance(this Vector3 x, Vector2 y)
		{
			return (x - (Vector3)y).sqrMagnitude;
		}

		public static float SqrDistance(this Vector2 x, Vector3 y)
		{
			return (((Vector3)x) - y).sqrMagnitude;
		}
	}
}
