/*
 * Turns a 1-based level into a clamped index. With 4 values, level 0 reads index 0 and level 9
 * reads index 3.
 */
using Assets.Scripts.Battles.Stats.Scalers;
using UnityEngine;

namespace Assets.Scripts.Battles.Stats
{
    public static class ScalingStatFactory
    {
        public static float GetScaledValue(float[] levelValues, int level)
        {
            level -= 1;
            level = Mathf.Clamp(level, 0, levelValues.Length - 1);
            return levelValues[level];
        }
    }
}
