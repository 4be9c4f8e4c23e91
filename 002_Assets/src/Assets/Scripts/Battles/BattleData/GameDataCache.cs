/*
 * Holds battle-wide stats and per-player stat collections. The cache registers itself with
 * Singletons.ExternalMainInstance as it is built, and PlayerData layers a player's own battle
 * stats over a shared parent collection.
 */
using Assets.Scripts.Utilities.ComponentFiltering;
using static Assets.Scripts.PlayFab.PlayFabPlayers;
using Assets.Scripts.Battles.Stats;
using RalneVia.DJLogging;
using HeliumMetagame.DataModels;
using RalneVia.Utils;
using Assets.Scripts.Utilities;
using RalneVia.SingletonSystem;
using System.Collections.Generic;
using RalneVia;
using System;
using Assets.Scripts.Battles.Players.Ai;
using HeliumMetagame;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.AI.Turrets;
using Assets.Scripts.Battles.MatchManagement;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.Entities;


namespace Assets.Scripts.Battles.BattleData
{
    public class GameDataCache : Singleton
    {
        public readonly StatCollection Stats;
        public Dictionary<string, PlayerData> Players;

        public GameDataCache(Dictionary<string, PlayerData> playerDefinitions,
                             StatCollection stats)
        {
            Stats = stats;
            Players = playerDefinitions;

            Singletons.ExternalMainInstance.Register(this);
        }
    }

    public class PlayerData
    {
        public readonly StatCollection Stats;
        public PlayerData(PlayerEntry entry,
                          StatCollection parentStats)
        {
            try
            {
                Dictionary<string, float> stats = new Dictionary<string, float>();
                // Copies each battle stat's float into a plain dictionary; the cast throws if
                // BattleStats holds another type.
                foreach (var stat in ((UserData<DirtyDict<string, DFloat>>)entry.Player.UserReadOnlyData.BattleStats).Value.GetAll()) {
                    stats[stat.Key] = stat.Value.Value;
                }
                // The player's values sit over parentStats in the new collection.
                Stats = new StatCollection(stats, parentStats);
            }
            catch (Exception)
            {
                // Logs which player's stats failed, then rethrows so that no PlayerData is made
                // without Stats.
                DJLog.LogError("Error loading stats on player: '%'", entry.PlayFabId);
                throw;
            }
        }
    }
}
