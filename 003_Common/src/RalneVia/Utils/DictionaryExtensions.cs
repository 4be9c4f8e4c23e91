/*
 * Calls an action on each key/value pair in the dictionary's enumeration order. Changing the
 * dictionary inside the action makes the enumerator throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;

namespace RalneVia.Utils
{
	public static class DictionaryExtensions
	{
		public static void ForEach<T1, T2>(this Dictionary<T1, T2> dict, Action<T1, T2> action)
		{
			foreach (var kvp in dict)
				action(kvp.Key, kvp.Value);
		}
	}
}
