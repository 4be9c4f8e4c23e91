/*
 * Holds game-wide configuration and progression rules. LootGrants totals currency and item rewards
 * by id. MetagameConfig copies tuning numbers and rebuilds its conversion table. PlanetInfo moves
 * a player's Planet statistic up or down based on Skill Rating, with a margin against quick
 * demotion. StringEntityStats and StatsWrapper look up per-level stat arrays, clamping any index
 * past the end to the last entry.
 */
using System.Collections.Generic;
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class LootGrants
    {
        public Dictionary<string, Actions.RewardGrant> CurrencyGrants = new Dictionary<string, Actions.RewardGrant>();
        public Dictionary<string, Actions.RewardGrant> ItemGrants = new Dictionary<string, Actions.RewardGrant>();
        public string[] OpenedCrates = new string[0];

        public void AddCurrency(string id, int count)
        {
            AddGeneric(CurrencyGrants, id, count);
        }

        public void AddItem(string id, int count)
        {
            AddGeneric(ItemGrants, id, count);
        }

        /// <summary>
        /// Sums counts per id: AddItem("x", 2) followed by AddItem("x", 3) leaves a single grant
        /// for "x" with count 5. An existing grant is updated in place.
        /// </summary>
        private void AddGeneric(Dictionary<string, Actions.RewardGrant> grants, string id, int count)
        {
            if (grants.ContainsKey(id))
                grants[id].count += count;
            else
                grants[id] = new Actions.RewardGrant
                {
                    id = id,
                    count = count
                };
        }

        /// <summary>
        /// Returns an anonymous object holding only the two flattened dictionaries; OpenedCrates is
        /// not included.
        /// </summary>
        public object Serializable()
        {
            // NOTE: We can't serialize the whole thing, because of the decision to make a DICTIONARY of objects instead of a list 
            // if you can convert it to a list, you can then completely serialize it (classes work too).
            return new
            {
                CurrencyGrants = Host.FlattenDictStructure(CurrencyGrants),
                ItemGrants = Host.FlattenDictStructure(ItemGrants),
            };
        }
    }

    public class MetagameConfig
    {
        public int SupplyCrateIntervalHours;
        public int PlanetCrateWinRequirement;
        public int ActionSendInterval;
        public int TimeBuyInterval, TimeBuyPremiumPerInterval;
        public Dictionary<string, ConversionDefinition> ConversionRate;
        public PlanetInfo PlanetInfo;

        /// <summary>
        /// Scalar fields are copied directly. ConversionRate is rebuilt through
        /// Host.ProcessDictionary with ConversionDefinition.New. PlanetInfo is assigned by
        /// reference, so the source and the copy share one PlanetInfo.
        /// </summary>
        public void Clone(MetagameConfig data)
        {
            SupplyCrateIntervalHours = data.SupplyCrateIntervalHours;
            PlanetCrateWinRequirement = data.PlanetCrateWinRequirement;
            ActionSendInterval = data.ActionSendInterval;
            TimeBuyInterval = data.TimeBuyInterval;
            TimeBuyPremiumPerInterval = data.TimeBuyPremiumPerInterval;

            ConversionRate = (Dictionary<string, ConversionDefinition>)Host.ProcessDictionary(data.ConversionRate, ConversionDefinition.New);
            PlanetInfo = data.PlanetInfo;
        }

        /// <summary>
        /// Casts data to MetagameConfig; any other type throws InvalidCastException.
        /// </summary>
        public static MetagameConfig New(object data)
        {
            MetagameConfig newItem = new MetagameConfig();
            newItem.Clone((MetagameConfig)data);
            return newItem;
        }

        public void FixSerializationStructure()
        {
            ConversionRate = (Dictionary<string, ConversionDefinition>)Host.FlattenDictStructure(ConversionRate);
        }
    }

    public class PlanetInfo
    {
        public int[] PlanetTrophyRequirements;
        public int PlanetDemotionThreshold;

        public DInt UpdateCurrentPlanet(Player player)
        {
            DInt playerPlanet = StatGetter.GetValueByName(player.PlayerStatistics, "Planet");
            DInt playerSkillRating = StatGetter.GetValueByName(player.PlayerStatistics, "Skill Rating");

            // newPlanet ends as the index of the last requirement in the leading run that the
            // rating meets. With requirements [0, 100, 300] and a rating of 150 it becomes 1, and
            // with a rating below the first requirement it stays -1.
            int newPlanet = -1;
            foreach (int requiredRating in PlanetTrophyRequirements)
            {
                if (requiredRating > playerSkillRating.value) break;
                newPlanet++;
            }

            if (newPlanet > playerPlanet.value)
            {
                // Promotion!
                playerPlanet.Set(newPlanet);
            }
            // If the computed planet is two or more below the current one, the planet is first set
            // to one above the computed planet. The demotion check below can still lower it
            // further.
            if (newPlanet - playerPlanet.value < -1)
            {
                playerPlanet.Set(newPlanet + 1);
            }
            // A drop happens only when the rating also falls below the current planet's
            // requirement minus PlanetDemotionThreshold. With [0, 100, 300], a threshold of 50 and
            // planet 2, a rating of 260 keeps planet 2, while a rating of 240 drops it to 1.
            if (newPlanet < playerPlanet.value && playerSkillRating.value < PlanetTrophyRequirements[playerPlanet.value] - PlanetDemotionThreshold)
            {
                // Demotion!
                playerPlanet.Set(newPlanet);
            }

            // Returns the statistic object itself. Because each Set goes through that object, its
            // change events fire.
            return playerPlanet;
        }

        public DInt GetCurrentPlanet(Player player)
        {
            return StatGetter.GetValueByName(player.PlayerStatistics, "Planet");
        }
    }

    public class StringEntityStats : Dictionary<string, float[]>
    {
        public float ByLevel(string stat, int level)
        {
            return ByLevelStatic(this, stat, level);
        }

        /// <summary>
        /// Turns a 1-based level into an array index. A stat missing from the dictionary throws an
        /// exception.
        /// </summary>
        public static float ByLevelStatic(StringEntityStats dict, string stat, int level)
        {
            return GetStatic(dict, stat).ByLevel(level);
        }

        public float ByIndex(string stat, int index)
        {
            return Get(stat).ByIndex(index);
        }

        public StatsWrapper Get(string stat)
        {
            return GetStatic(this, stat);
        }

        public static StatsWrapper GetStatic(StringEntityStats dict, string stat)
        {
            float[] values;
            if (dict.TryGetValue(stat, out values))
                return new StatsWrapper(stat, values);
            throw new System.Exception("Can't find " + stat);
        }

        public static StringEntityStats New()
        {
            return new StringEntityStats();
        }
    }    

    /// <summary>
    /// Every lookup is routed through EntityStatsUtil.Evaluate, so all lookups share the same error
    /// and clamping rules.
    /// </summary>
    public struct StatsWrapper
    {
        public readonly float[] Values;
        public readonly int Length;
        public readonly float Max;
        readonly object debugID;

        public StatsWrapper(object debugId, float[] values)
        {
            Values = values;
            debugID = debugId;
            Length = values.Length;
            // Max is the last entry, not the result of scanning for the largest value. An empty
            // values array throws IndexOutOfRangeException here.
            Max = Values[Values.Length - 1];
        }

        public float ByLevel(int level)
        {
            // Levels are 1-based: level 1 reads index 0, and level 0 becomes -1 and throws.
            return Evaluate(level - 1);
        }

        public float ByIndex(int index)
        {
            return Evaluate(index);
        }

        public float Evaluate(int index)
        {
            return EntityStatsUtil.Evaluate(debugID, Values, index);
        }
    }

    public static class EntityStatsUtil
    {
        /// <summary>
        /// An empty table or a negative index throws. An index past the end returns the last entry:
        /// with 3 values, ByLevel(5) gives index 4, which is clamped to index 2.
        /// </summary>
        public static float Evaluate(object debugID, float[] stats, int index)
        {
            if (stats.Length == 0)
                throw new System.Exception(debugID + " has no level entries!");
            if (index < 0)
                throw new System.ArgumentOutOfRangeException(index.ToString());
            if (index >= stats.Length)
                index = stats.Length - 1;
            return stats[index];
        }
    }
}
