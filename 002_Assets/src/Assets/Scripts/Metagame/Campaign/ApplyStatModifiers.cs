/*
 * Applies configured stat changes when a battle scene starts. On the server, each entity-or-player
 * mod is paired with each player that passes its type filter. A handler is subscribed to that
 * player's spawn event. When the player spawns, the handler changes a stat on one of that player's
 * entities or, when no entity is set, on the player's own battle data. Game-wide mods run on the
 * server and clients alike, once the GameDataCache singleton is available.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Networking;

namespace Assets.Scripts.Metagame.Campaign
{
    public class ApplyStatModifiers : DJBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps mods that were saved under the old field name.
        /// </summary>
        [SerializeField, FormerlySerializedAs("entityMods")] private EntityStatMod[] entityAndPlayerMods;
        [SerializeField] private GameStatMod[] gameMods;

        private void Start()
        {
            if (NetworkServer.active)
            {
                var playfabPlayers = Singletons.Get<PlayFabPlayers>();
                foreach (var mod in entityAndPlayerMods)
                {
                    foreach (var player in playfabPlayers.Players)
                    {
                        var ourMod = mod;
                        // AI players skip mods typed Players and human players skip mods typed Ai.
                        // Any other type applies to both.
                        if (player.IsAi && ourMod.Type == EntityStatModType.Players ||
                            !player.IsAi && ourMod.Type == EntityStatModType.Ai)
                            continue;
                        player.OnSpawn.Event += o =>
                        {
                            // The spawned object's PlayerID keys both the entity table and the
                            // player data cache.
                            var id = o.GetComponent<PlayerID>().ID;
                            // entity mod
                            if (ourMod.Entity != null)
                            {
                                var entities = Singletons.Get<EntityDB>().PlayerEntities[id];
                                // The mod is skipped when the player has no such entity, or the
                                // entity has no battle stats yet.
                                if (entities.TryGetValue(ourMod.Entity.Id, out var entity) && entity.BattleStats != null)
                                {
                                    var stat = entity.BattleStats.Get(ourMod.Stat);
                                    stat.AddModification(new StatModification(ourMod.Change));
                                }
                            }
                            // player stat mod
                            else
                            {
                                var playerData = Singletons.Get<GameDataCache>().Players[id];
                                var stat = playerData.Stats.Get(ourMod.Stat);
                                stat.AddModification(new StatModification(ourMod.Change));
                            }
                        };
                    }
                }
            }

            // The game-wide mods wait on GameDataCache through Depend, so they apply whenever that
            // singleton is present.
            Singletons.Depend<GameDataCache>(d =>
            {
                foreach (var mod in gameMods)
                {
                    d.Stats.Get(mod.Stat).AddModification(new StatModification(mod.Change));
                }
            });
        }
    }
}
