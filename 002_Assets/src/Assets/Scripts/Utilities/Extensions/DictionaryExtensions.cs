using System;
using System.Collections.Generic;

namespace Assets.Scripts.Utilities.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under the key; a missing key throws with the message given
        /// </summary>
        public static TVal VGet<TKey, TVal>(this IDictionary<TKey, TVal> dict, TKey key, string error = null)
        {
            TVal value;
            if (!dict.TryGetValue(key, out value))
            {
                // With no error text the message reads "Key not found. Key: 5" for key 5.
                throw new KeyNotFoundException((error ?? "Key not found.") + " Key: " + key);
            }
            return value;
        }

        /// <summary>
        /// Tests values only; the keys come from a dictionary, so Add never meets a duplicate.
        /// </summary>
        public static Dictionary<TKey, TVal> WhereDict<TKey, TVal>(this IDictionary<TKey, TVal> dict, Func<TVal, bool> predicate)
        {
            var result = new Dictionary<TKey, TVal>();
            foreach (var pair in dict)
            {
                if (predicate(pair.Value))
                {
                    result.Add(pair.Key, pair.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// The first item whose selected key equals the value, or the default when there is none
        /// </summary>
        public static T DJFirst<T, TKey>(this IEnumerable<T> list, Func<T, TKey> selector, TKey value)
        {
            foreach (T item in list)
            {
                // Uses the key type's default equality, so strings match by content.
                if (EqualityComparer<TKey>.Default.Equals(selector(item), value))
                {
                    return item;
                }
            }
            // For reference types this is null, which looks the same as a matching null item.
            return default(T);
        }

        /// <summary>
        /// Whether any item's selected key equals the value
        /// </summary>
        public static bool DJAny<T, TKey>(this IEnumerable<T> list, Func<T, TKey> selector, TKey value)
        {
            foreach (T item in list)
            {
                if (EqualityComparer<TKey>.Default.Equals(selector(item), value))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
