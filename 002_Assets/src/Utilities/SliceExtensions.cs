namespace Assets.Scripts.Utilities
{
	public static class SliceExtensions
	{
		/// <summary>
		/// The first count items of the array (e.g. the filled part of a NonAlloc result buffer)
		/// </summary>
		public static Slice<T> Slice<T>(this T[] array, int count)
		{
			return new Slice<T>(array, 0, count);
		}

		/// <summary>
		/// The items of the array from min (inclusive) to max (exclusive)
		/// </summary>
		public static Slice<T> Slice<T>(this T[] array, int min, int max)
		{
			return new Slice<T>(array, min, max);
		}
	}
}
