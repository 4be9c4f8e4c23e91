using System;

namespace Assets.Scripts.Utilities.Extensions
{
    public static class WeightedSelectionExtensions
    {
        /// <summary>
        /// Picks one item at random, each with a chance of its weight out of the weight sum
        /// </summary>
        public static T WeightedSelection<T>(this T[] items, int weightSum, Func<T, int> weight)
        {
            // Roll is 0 to weightSum-1; weights 1 and 3 with sum 4 give the first on 0, the second
            // on 1 to 3.
            int roll = UnityEngine.Random.Range(0, weightSum);
            foreach (T item in items)
            {
                roll -= weight(item);
                if (roll < 0)
                {
                    return item;
                }
            }
            return items[items.Length - 1];
        }
    }
}
