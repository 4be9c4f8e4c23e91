/*
 * Takes the planets configured in the inspector and fills in runtime data for each one from the
 * loaded player: index, trophy requirement, tagged crates, crate display summaries and unlocked
 * entities. PlayerPlanet registers as a singleton and uses the Planet statistic to pick
 * CurrentPlanet once in Awake. Later changes to that statistic are only forwarded as indices
 * through OnPlanetUpdate. Planet.InitializeMetaData groups its crates by type into
 * CrateDisplayMetadata, keeping per-rarity minimum loot counts and a currency range. It also
 * records the highest rarity any crate guarantees.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using HeliumMetagame.DataModels;
using HeliumMetagame.DataModels.Entities;
using HeliumMetagame.Util;
using Assets.External.Localization.Scripts.Localization.Core;
using UnityEngine;
using System;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Data;
using Spine;
using Spine.Unity;
using AnimationState = Spine.AnimationState;

namespace Assets.Scripts.Metagame
{
    public class PlayerPlanet : DJBehaviour, Singleton 
    {
        [SingletonRef] private EntityDB entityDb;
        
        [SerializeField] private Planet[] planets;
        public Planet[] Planets => planets;
        public Planet CurrentPlanet { get; private set; }

        public IntEvent OnPlanetUpdate;

        private DInt planetIndex;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
            var player = ClientPlayerLoader.Player;
            planetIndex = player.PlayerStatistics.GetValueByName("Planet");
            planetIndex.OnChangedValue.UnityEvt += UpdateEvent;
            // The Planet statistic must be a valid index into planets; CurrentPlanet is not
            // updated when it later changes.
            CurrentPlanet = planets[planetIndex.Value];
            for (int i = 0; i < planets.Length; ++i)
            {
                planets[i].Index = i;
                // Requirements are matched by position, so the config list needs at least as many
                // entries as planets.
                planets[i].TrophyRequirement = ClientPlayerLoader.Player.TitleData.Config.PlanetInfo.PlanetTrophyRequirements[i];
                planets[i].Crates = GetCratesForPlanet(i, player);
                // Order matters: InitializeMetaData needs Crates set first, and EntitiesByRarity
                // needs the HighestRarityLevel that it computes.
                planets[i].InitializeMetaData();
                planets[i].UnlockedEntities = entityDb.EntitiesByRarity(planets[i].HighestRarityLevel);
            }

            LogInfo($"planet {planetIndex}");
        }

        /// <summary>
        /// Collects title-data crates whose tags contain "Planet:" plus the index; e.g. index 2
        /// looks for "Planet:2".
        /// </summary>
        private List<CrateDefinition> GetCratesForPlanet(int id, Player player)
        {
            List<CrateDefinition> crates = new List<CrateDefinition>();
            string tag = "Planet:" + id;
            foreach (var crate in player.TitleData.Crates)
            {
                if (crate.Value.Tags.Contains(tag))
                {
                    crates.Add(crate.Value);
                }
            }

            return crates;
        }
        
        /// <summary>
        /// Unsubscribing and singleton removal are both skipped while the app is closing.
        /// </summary>
        private void OnDestroy()
        {
            if (!App.Closing)
            {
                planetIndex.OnChangedValue.UnityEvt -= UpdateEvent;
                Singletons.Remove<PlayerPlanet>();
            }
        }

        private void UpdateEvent(int planet)
        {
            OnPlanetUpdate.Invoke(planet);
        }
    }

    [Serializable]
    public class Planet
    {
        [SerializeField] private ContentId name;
        public ContentId Name => name;

        [SerializeField] private ContentId indexLabel;
        public ContentId IndexLabel => indexLabel;
        
        [SerializeField] private Sprite sprite;
        public Sprite Sprite => sprite;

        [SerializeField] private SkeletonDataAsset skeletonData;
        public SkeletonDataAsset SkeletonData => skeletonData;

        [SerializeField, SpineAnimation(dataField = "skeletonData")] private string animationName = "animation";
        public string AnimationName => animationName;

        [HideInInspector] public int TrophyRequirement;
        [HideInInspector] public int Index;
        [HideInInspector] public List<CrateDefinition> Crates;
        [HideInInspector] public Dictionary<string, CrateDisplayMetadata> CrateMetas;
        [HideInInspector] public List<Entity> UnlockedEntities;
        [HideInInspector] public EntityRarityDefinition HighestRarityLevel = EntityRarityDefinition.Undefined;

        /// <summary>
        /// Victory gold scales with planet position: index 0 gives 100 to 200, and index 2 gives
        /// 300 to 600.
        /// </summary>
        public int MinVictoryGold => (Index + 1) * 100;
        public int MaxVictoryGold => (Index + 1) * 200;

        public void InitializeMetaData()
        {
            CrateMetas = new Dictionary<string, CrateDisplayMetadata>();
            EntityRarityDefinition[] rarities = (EntityRarityDefinition[]) Enum.GetValues(typeof(EntityRarityDefinition));
            foreach (var crate in Crates)
            {
                // Crates sharing a Type share one metadata entry, whose Crate is the first crate
                // of that type encountered.
                if (!CrateMetas.TryGetValue(crate.Type, out CrateDisplayMetadata crateDisplayMetadata))
                {
                    crateDisplayMetadata = new CrateDisplayMetadata(crate);
                    CrateMetas[crate.Type] = crateDisplayMetadata;
                }

                foreach (var rarity in rarities)
                {
                    // Loot table name is the rarity's enum name followed by "Items".
                    var tableName = rarity + "Items";
                    // The stored count is the smallest seen so far for this crate type, defaulting
                    // to int.MaxValue; crates of one type with counts 2 and 1 end at 1.
                    if (!crateDisplayMetadata.MinCounts.TryGetValue(rarity, out int maxCount))
                    {
                        maxCount = int.MaxValue;
                    }

                    int minLootCount = crate.GetMinLootCount(tableName);
                    if (minLootCount < maxCount)
                        crateDisplayMetadata.MinCounts[rarity] = minLootCount;

                    // Comparison uses the enum's underlying order; starting from Undefined, only
                    // rarities with a positive minimum raise the planet's highest level.
                    if (minLootCount > 0 && rarity > HighestRarityLevel)
                        HighestRarityLevel = rarity;
                }

                // The "SO" content entry widens the type's currency range; since CurrencyMin
                // starts at int.MaxValue and CurrencyMax at 0, crates of 10–50 and 20–80 yield
                // 10–80.
                var currency = crate.Contents.FirstOrDefault(x => x.Entry == "SO");
                if (currency != null)
                {
                    crateDisplayMetadata.CurrencyMax = Mathf.Max(crateDisplayMetadata.CurrencyMax, currency.Max);
                    crateDisplayMetadata.CurrencyMin = Mathf.Min(crateDisplayMetadata.CurrencyMin, currency.Min);
                }
            }
        }
    }

    /// <summary>
    /// Per crate type display summary: a representative crate, the minimum guaranteed count per
    /// rarity, and the currency bounds across crates of that type.
    /// </summary>
    public class CrateDisplayMetadata
    {
        public CrateDefinition Crate;
        public Dictionary<EntityRarityDefinition, int> MinCounts = new Dictionary<EntityRarityDefinition, int>();
        public int CurrencyMax;
        public int CurrencyMin = int.MaxValue;

        public CrateDisplayMetadata(CrateDefinition crate)
        {
            Crate = crate;
        }
    }
}
