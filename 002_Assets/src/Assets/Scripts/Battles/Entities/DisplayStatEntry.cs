/*
 * Serializable pair of a stat and the localized content id shown as its name; EntityId keeps a
 * list of these as the stats to display.
 */
namespace Assets.Scripts.Battles.Entities
{
    using External.Localization.Scripts.Localization.Data;
    using Stats;
    using System;
#pragma warning disable 0649

    [Serializable]
    public class DisplayStatEntry
    {
        public Stat Stat;
        public ContentId NameForStat;
    }
}
