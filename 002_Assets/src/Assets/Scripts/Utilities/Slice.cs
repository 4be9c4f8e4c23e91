/*
 * Wraps a range of a list as a struct that is both the sequence and its own enumerator, reading
 * elements by index from the shared list.
 */
using System.Collections;
using System.Collections.Generic;
using RalneVia.DJLogging;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// A view over a range of a list, from min (inclusive) to max (exclusive), that can be enumerated
	/// without copying the list.
	/// </summary>
	public struct Slice<T> : IEnumerable<T>, IEnumerator<T>
	{
		private IList<T> sourceList;
		private int min;
		private int max;
		private int index;

		public Slice(IList<T> sourceList, int min, int max) : this()
		{
			this.sourceList = sourceList;
			this.min = min;
			this.max = max;
			index = min;
			Current = default(T);
		}

		public T Current { get; private set; }

		public T this[int i]
		{
			get
			{
				DJLog.Assert(i >= 0, "Tried to index with a value that was less than zero: %", i);
				DJLog.Assert(i < max, "Tried to index with a value that was greater than the max of the slice: %", i);
				return sourceList[min + i];
			}
		}

		/// <summary>
		/// Returning this copies the struct, including its current position, so a foreach on a
		/// fresh slice begins at min without moving the original.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			return this;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// With min 2 and max 4, calls read items 2 and 3 and return true, then index reaches 5 and
		/// false ends the loop.
		/// </summary>
		public bool MoveNext()
		{
			if (index < max)
			{
				Current = sourceList[index];
			}
			index++;
			return index <= max;
		}

		public void Reset()
		{
			Current = default(T);
			index = min;
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public void Dispose()
		{
			sourceList = null;
			Current = default(T);
		}
	}
}
