/*
 * Marked Serializable, so a Stat and its relative-modification flag can be stored as one entry.
 */
using System;
using Assets.Scripts.Battles.Stats;

namespace Assets.Scripts.Battles.Towers.Missiles
{
    [Serializable]
    public class StatModEntry
    {
        public Stat Stat;
        public bool DoRelativeModification;
    }
}
