/*
 * Holds title-wide configuration: entity stats and definitions, player and ship levels, crate
 * slots, crates, config, crate cycle and daily deal rotation. Clone has two paths. When the source
 * is already a typed TitleData, its fields are shared by reference. Otherwise the fields hold raw
 * JSON that is parsed with Host.ParseJson and converted into typed values.
 * FixSerializationStructure flattens the dictionaries and then the config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HeliumMetagame.DataModels.Entities;
using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class TitleData
    {

        public Dictionary<string, StringEntityStats> EntityStats;
        public Dictionary<string, EntityDefinition> Entities;
        public PlayerLevelDefinition[] PlayerLevels;
        public ShipLevelDefinition[] ShipLevels;

        public CrateSlotDefinition[] CrateSlots;

        public Dictionary<string, CrateDefinition> Crates;

        public MetagameConfig Config;

        /// <summary>
        /// MatchRewardAction.NextCrateType indexes this list modulo its length.
        /// </summary>
        public string[] CrateCycle;
        public string DailyDealRotation;

    //------------------------------

        public void Clone(TitleData data)
        {
            // The type name tells already-built data apart from raw serialized data.
            if (Host.GetTypeName(data) == typeof(TitleData).Name)
            {
                EntityStats = data.EntityStats;
                Entities = data.Entities;
                PlayerLevels = data.PlayerLevels;
                ShipLevels = data.ShipLevels;
                Config = data.Config;
                CrateSlots = data.CrateSlots;
                Crates = data.Crates;
                CrateCycle = data.CrateCycle;
                DailyDealRotation = data.DailyDealRotation;
                return;
            }

            //------------------------------

            EntityStats = (Dictionary<string, StringEntityStats>)Host.ProcessDictionary(Host.ParseJson(data.EntityStats), NewEntityStatDef);

            //------------------------------
            Entities = (Dictionary<string, EntityDefinition>)Host.ProcessDictionary(Host.ParseJson(data.Entities), EntityDefinition.New);
            //------------------------------
            PlayerLevels = Host.Cast<PlayerLevelDefinition[]>(Host.ParseJson(data.PlayerLevels));
            //------------------------------
            ShipLevels = Host.Cast<ShipLevelDefinition[]>(Host.ParseJson(data.ShipLevels));
            //------------------------------
            Config = MetagameConfig.New(Host.ParseJson(data.Config));
            //------------------------------
            CrateSlots = Host.Cast<CrateSlotDefinition[]>(Host.ParseJson(data.CrateSlots));
            //------------------------------
            Crates = (Dictionary<string, CrateDefinition>)Host.ProcessDictionary(Host.ParseJson(data.Crates), CrateDefinition.New);
            //------------------------------
            CrateCycle = Host.Cast<String[]>(Host.ParseJson(data.CrateCycle));
            // This is cast directly, without ParseJson, unlike the other fields.
            DailyDealRotation = Host.Cast<String>(data.DailyDealRotation);
        }

        public static TitleData New(TitleData data)
        {
            var result = new TitleData();
            result.Clone(data);
            return result;
        }

        /// <summary>
        /// Builds each entity's stat table by converting nested entries with Host.Objectify and
        /// StringEntityStats.New.
        /// </summary>
        public static StringEntityStats NewEntityStatDef(object data)
        {

            return (StringEntityStats)Host.ProcessTypedDictionary(data, Host.Objectify, StringEntityStats.New);
        }

        public void FixSerializationStructure()
        {
            // The keys are snapshotted with ToList so the loop can reassign entries of the same
            // dictionary.
            foreach(var key in EntityStats.Keys.ToList())
            {
                // The inner stat dictionaries are flattened before the outer one below.
                EntityStats[key] = (StringEntityStats)Host.FlattenDictStructure(EntityStats[key]);
            }
            EntityStats = (Dictionary<string, StringEntityStats>)Host.FlattenDictStructure(EntityStats);
            Entities = (Dictionary<string, EntityDefinition>)Host.FlattenDictStructure(Entities);
            Crates = (Dictionary<string, CrateDefinition>)Host.FlattenDictStructure(Crates);

            Config.FixSerializationStructure();
        }
    }
}
