/*
 * Small helpers over arrays and sequences: an empty check, a random pick and joining items into
 * one string with a separator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RalneVia.Utils
{
	public static class ArrayExtensions
	{
		public static bool IsNullOrEmpty<T>(this T[] array)
		{
			return array == null || array.Length == 0;
		}

		public static T GetRandom<T>(this T[] array)
		{
			// Unity's int Random.Range excludes its maximum, so the index falls in 0..Length-1.
			// The array must be non-empty, because Range(0, 0) gives index 0.
			return array[UnityEngine.Random.Range(0, array.Length)];
		}

		/// <summary>
		/// The separator is appended before every item except the first. For example, items 1, 2, 3
		/// with ", " give "1, 2, 3", and an empty sequence gives "".
		/// </summary>
		public static string StringSeparate<T>(this IEnumerable<T> array, Func<T, string> stringGetter, string separator = ", ")
		{
			var builder          = new StringBuilder();
			var currentSeparator = "";
			foreach (var item in array)
			{
				builder.Append(currentSeparator);
				builder.Append(stringGetter(item));
				currentSeparator = separator;
			}

			return builder.ToString();
		}

		public static string StringSeparate<T>(this IEnumerable<T> array, string separator = ", ")
		{
			// Concatenating with "" turns a null item into an empty string rather than throwing.
			return StringSeparate(array, (t) => "" + t, separator);
		}
	}
}
