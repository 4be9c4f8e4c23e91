using System;
using System.Collections.Generic;

namespace Assets.Scripts.Utilities.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Puts the items in a random order, in place
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            // Fisher–Yates: the int Range excludes its top, so i + 1 lets an item stay put. Fewer
            // than two items means no swaps.
            for (int i = list.Count - 1; i > 0; i--)
            {
                list.Swap(i, UnityEngine.Random.Range(0, i + 1));
            }
        }

        /// <summary>
        /// The index of the first item whose selected key equals the value, or -1
        /// </summary>
        public static int IndexOf<T, TKey>(this IList<T> list, Func<T, TKey> selector, TKey value)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (EqualityComparer<TKey>.Default.Equals(selector(list[i]), value))
                {
                    return i;
                }
            }
            return -1;
        }

        public static void Swap<T>(this IList<T> list, int a, int b)
        {
            T temp = list[a];
            list[a] = list[b];
            list[b] = temp;
        }

        /// <summary>
        /// The item whose selected key is the highest (the first of equals), or the default when there is none
        /// </summary>
        public static T FindHighest<T, TKey>(this IEnumerable<T> list, Func<T, TKey> selector) where TKey : IComparable<TKey>
        {
            T best = default(T);
            bool found = false;
            foreach (T item in list)
            {
                // The found flag takes the first item even if its key is below the default; strict
                // > keeps the earliest of equal keys.
                if (!found || selector(item).CompareTo(selector(best)) > 0)
                {
                    best = item;
                    found = true;
                }
            }
            return best;
        }
    }
}
