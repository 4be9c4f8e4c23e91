/*
 * Stores at most one value per type key, with the key taken from the generic argument, and
 * enumerates the stored values.
 */
using System;
using System.Collections.Generic;

namespace RalneVia.Utils
{
	public class Typetionary<T> : IEnumerable<T>
	{
		private readonly Dictionary<Type, T> dict;

		public Typetionary()
		{
			dict = new Dictionary<Type, T>();
		}

		/// <summary>
		/// The key is the compile-time TVal, not the runtime type. Set&lt;Base&gt;(derivedObj) is
		/// stored under Base, and setting the same TVal again replaces the value.
		/// </summary>
		public void Set<TVal>(TVal t) where TVal : T
		{
			dict[typeof (TVal)] = t;
		}

		/// <summary>
		/// Throws KeyNotFoundException when nothing was set for TVal.
		/// </summary>
		public TVal Get<TVal>() where TVal : T
		{
			return (TVal) dict[typeof (TVal)];
		}

		public IEnumerator<T> GetEnumerator()
		{
			return dict.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return dict.Values.GetEnumerator();
		}
	}
}
