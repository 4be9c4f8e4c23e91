/*
 * ScriptableObject asset that describes one entity card: its classification, card sprite name,
 * localized range and artifact-type ids, PlayFab content id, two quick stats and a reorderable
 * list of stats to display. Its Id is the asset's own name, which other entity code uses as the
 * key into deck and database dictionaries. Icon looks up the sprite by name in the "ClientUIAtlas"
 * atlas each time it is read. When a quick stat is not set, the getter logs a warning and falls
 * back to an entry of the display list.
 */
namespace Assets.Scripts.Battles.Entities
{
    using RalneVia;
    using RalneVia.DJLogging;
    using External.Localization.Scripts.Localization.Data;
    using Scripts.AssetBundles;
    using Stats;
    using Towers.Abilities;
    using Utilities;
    using Utilities.Properties;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using static RalneVia.SingletonSystem.Singletons;

    [CreateAssetMenu(fileName = "EntityId", menuName = "Data/Entities/EntityId")]
    public class EntityId : DJScriptableObject
    {
        [SerializeField] private EntityClassification classification;
        [SerializeField] private string cardSpriteName;
        [SerializeField] private ContentId range;
        [SerializeField] private ContentId artifactType;
        [SerializeField] private Stat quickStat1;
        [SerializeField] private Stat quickStat2;
        [SerializeField] private ContentId playfabId;
        [SerializeField] private Reorderable_DisplayStatEntry statsToDisplay;

        public List<DisplayStatEntry> StatsToDisplay
        {
            get
            {
                return statsToDisplay.List;
            }
        }

        public ContentId Range
        {
            get
            {
                return range;
            }
        }

        /// <summary>
        /// Because the key is the asset name, renaming the asset changes every lookup that uses it.
        /// </summary>
        public string Id
        {
            get
            {
                return name;
            }
        }

        public EntityClassification Classification
        {
            get
            {
                return classification;
            }
        }

        public Sprite Icon
        {
            get
            {
                // Nothing is cached, so each read goes through AssetManager again.
                return ExternalMainInstance.Get<AssetManager>().GetSpriteFromAtlas("ClientUIAtlas", cardSpriteName);
            }
        }

        public ContentId ArtifactType
        {
            get
            {
                return artifactType;
            }
        }

        public Stat QuickStat1
        {
            get
            {
                if (quickStat1 != null)
                {
                    return quickStat1;
                }
                else
                {
                    DJLog.LogWarning("Quick Stat 1 not set for %.", Id);
                    // This fallback needs at least one display entry; with an empty list the List
                    // indexer throws ArgumentOutOfRangeException.
                    return StatsToDisplay[0].Stat;
                }
            }
        }

        public Stat QuickStat2
        {
            get
            {
                if (quickStat2 != null)
                {
                    return quickStat2;
                }
                else
                {
                    DJLog.LogWarning("Quick Stat 2 not set for %.", Id);
                    // This fallback needs at least two display entries, or the indexer throws.
                    return StatsToDisplay[1].Stat;
                }
            }

        }

        public ContentId PlayfabId
        {
            get
            {
                return playfabId;
            }
        }
    }
}
