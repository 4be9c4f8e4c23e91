using System.Collections.Generic;

namespace Assets.Scripts.Utilities
{
	public static class SliceExtensions
	{
		/// <summary>
		/// The first count items of the list, without copying
		/// </summary>
		public static Slice<T> Slice<T>(this IList<T> list, int count)
		{
			// Same as Slice(list, 0, count).
			return new Slice<T>(list, 0, count);
		}

		public static Slice<T> Slice<T>(this IList<T> list, int min, int max)
		{
			return new Slice<T>(list, min, max);
		}
	}
}
