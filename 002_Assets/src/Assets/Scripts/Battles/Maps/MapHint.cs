using System;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.Battles.Maps
{
    /// <summary>
    /// MapHints give information to AIs, such that they will be more likely or
    /// less likely to spawn entities in a certain region when prompted to.
    /// </summary>
    [RequireComponent(typeof(MapRegion))]
    public class MapHint : DJBehaviour
    {
        /// <summary>
        /// The numeric ID for this mapHint. Useful for searching other collections.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// An entity will have this hint's
        /// effect when spawned in this region if they have any of these tags.
        /// </summary>
        [FormerlySerializedAs("matchingTags")]
        public Tag[] MatchingTags;

        /// <summary>
        /// Any of these tags must not be on any spawned entity in order for the hint's modifier to be valid
        /// </summary>
        public Tag[] ExclusionTags;

        /// <summary>
        /// Used to vary the weighting
        /// </summary>
        [SerializeField]
        private HintModifier modifier = HintModifier.Neutral;

        /// <summary>
        /// Field to cache the bounds rect: the dimensions and position of the MapHint
        /// </summary>
        [ComponentRef]
        private MapRegion region;

        /// <summary>
        /// This map area dimensions, used for hinting
        /// </summary>
        public MapRegion Region
        {
            get { return region; }
        }

        /// <summary>
        /// Register the mapHint with the singleton
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Singletons.Depend<MapHintManager>(m => m.RegisterMapHint(this));
        }

        /// <summary>
        /// An AI will call this method to find the modifier, which will depend on
        /// whether the AI is within this region, and whether there are enemies in
        /// this region.
        /// </summary>
        /// <param name="myTeam">The team whose AI is requesting the evaluation (so we can check if there are enemies)</param>
        /// <returns>A floating point value that the maphintmanager will evaluate from the modifier</returns>
        public float EvaluateModifier(TeamID myTeam)
        {
            // The hint's own modifier applies unless an enemy is in a detection region, which
            // replaces it instead of stacking with it.
            HintModifier modifierToUse = modifier;

            // If enemies in region, instead use region hint
            if (EnemiesInRegion(myTeam))
            {
                modifierToUse = EnemyDetection.ModiferIfEnemies;
            }

            // Evaluate the current modifier
            return ModifierFromEnum(modifierToUse);
        }

        [SingletonRef] private EntityManager entities;

        /// <summary>
        /// Whether an enemy is in the region.
        /// </summary>
        /// <param name="myTeam">The team that wants to check whether there are enemies</param>
        /// <returns>True if enemies are inside the inner regions, and none are on the whitelist</returns>
        private bool EnemiesInRegion(TeamID myTeam)
        {
            // The cache is keyed on the frame number alone, so every call in the same frame
            // returns the first call's answer, whatever team is passed.
            if (Time.frameCount == enemiesInRegionCacheFrame) return enemiesInRegionCache;
            enemiesInRegionCacheFrame = Time.frameCount;
            
            // Returns true at the first entity that is inside any detection region, is not
            // ignored, and has a different team. Every entity must carry EntityReference and Team
            // components.
            foreach (EntityComponents entity in entities.AllEntities)
            foreach (MapRegion enemyDetectRegion in EnemyDetection.Regions)
            {
                // If the entity is inside an enemy detection region, 
                if (!enemyDetectRegion.Bounds.Contains(entity.transform.position)) continue;

                // An ignored entity never counts as an enemy, even inside a region.
                if (EnemyDetection.Ignores(entity.GetComponent<EntityReference>().UnityID)) continue;

                // If the entity is different to the AI's team ID,
                if (entity.GetComponent<Team>().TeamIdentifier != myTeam)
                {
                    // They are an enemy, so hint as if they're there
                    enemiesInRegionCache = true;
                    return true;
                }
            }

            // There are no enemies in detection regions, so just hint the region as normal
            enemiesInRegionCache = false;
            return false;
        }
        private int enemiesInRegionCacheFrame;
        private bool enemiesInRegionCache;

        public EnemyDetection EnemyDetection;

        /// <summary>
        /// Editor helper: creates a child detection region and appends it to
        /// EnemyDetection.Regions, creating the holder or the array if either is null.
        /// </summary>
        [ContextMenu("Make Enemy Detect Region")]
        private void MakeEnemyDetectRegion()
        {
            var go = new GameObject("EnemyDetect", typeof (MapRegion));
            go.transform.SetParent(transform);
            // Bounds takes its size from localScale, so the new region starts as a 1x1 box.
            go.transform.localScale = Vector3.one;
            if (EnemyDetection == null) EnemyDetection = new EnemyDetection();
            if (EnemyDetection.Regions == null)
            {
                EnemyDetection.Regions = new MapRegion[1];
                EnemyDetection.Regions[0] = go.GetComponent<MapRegion>();
            }
            else
            {
                // Arrays cannot grow, so existing entries are copied into an array one slot longer
                // and the new region goes in the last slot.
                var neu = new MapRegion[EnemyDetection.Regions.Length + 1];
                for (var i = 0; i < EnemyDetection.Regions.Length; i++)
                {
                    neu[i] = EnemyDetection.Regions[i];
                }
                neu[neu.Length - 1] = go.GetComponent<MapRegion>();
                EnemyDetection.Regions = neu;
            }
        }

        /// <summary>
        /// Converts the enum to a floating point value
        /// </summary>
        /// <param name="mod">The enum to convert</param>
        /// <returns>The converted value</returns>
        public static float ModifierFromEnum(HintModifier mod)
        {
            // Overlapping hints multiply these values, e.g. two Great hints give 1.1 * 1.1 = 1.21.
            // Any HintModifier value without a case here throws.
            switch (mod)
            {
                case HintModifier.Great:
                    return 1.1f;
                case HintModifier.Good:
                    return 1.05f;
                case HintModifier.Neutral:
                    return 1f;
                case HintModifier.Bad:
                    return 0.9f;
                case HintModifier.Terrible:
                    return 0.8f;
                default:
                    throw new ArgumentOutOfRangeException("mod", mod, null);
            }
        }

        private void OnDrawGizmosSelected()
        {
            // While selected, draws a line from the hint to each detection region. Null slots are
            // skipped.
            if (EnemyDetection.Regions == null) return;
            
            foreach (var detectRegion in EnemyDetection.Regions)
            {
                if (detectRegion == null) continue;
                Gizmos.color = Color.white;
                Gizmos.DrawLine(transform.position, detectRegion.transform.position);
            }
        }
    }
}
