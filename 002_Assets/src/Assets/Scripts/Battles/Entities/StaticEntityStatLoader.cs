using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities
{


    [StatLoadingTag]
    public class StaticEntityStatLoader : DJNetworkBehaviour
    {

        [SerializeField]
        [Tooltip("These stats will be synchronized for every entity to the client")]
        private Stat[] synchronizedStats;

        [ComponentRef]
        private PlayerID playerId = null;


        // We must match this to our entities list, because we need to get indexes for synchronizing our stats.
        private string[] entityIds;


        // We make any fired event OneTimeEvent to make sure that anyone who waits for us but happens to start waiting after we fire our event
        // knows that we fired the event already.
        public OneTimeEvent OnStatsLoaded = new OneTimeEvent();

        /// <summary>
        /// On the server this is filled by SyncAllStats. On clients it is filled lazily by
        /// CreateStatValue as RPCs or DependDefaulted calls arrive.
        /// </summary>
        private readonly Dictionary<string, StaticEntity> entities = new Dictionary<string, StaticEntity>();

        /// <inheritdoc />
        private void Start()
        {
            // Only the server gathers stats. Clients get their values through the RPCs below.
            if (!NetworkServer.active) return;
            SyncAllStats();
            Singletons.Get<PlayerSpawner>().OnPlayerReconnected += PlayerReconnected;
        }


        /// <inheritdoc />
        private void OnDestroy()
        {
            if (App.Closing) return;
            var spawner = Singletons.TryGet<PlayerSpawner>();
            if (spawner) spawner.OnPlayerReconnected -= PlayerReconnected;
        }


        
        private void PlayerReconnected(GameObject player)
        {
            // It is technically possible that we get a reconnection for a different player.
            if (player != gameObject) return;
            SyncAllStats();
        }
        
        /// <summary>
        /// The order matters: the id table goes first, then each stat's current value, then
        /// RpcDone. Entity and stat positions travel as bytes, so each must fit in a byte.
        /// </summary>
        private void SyncAllStats()
        {
            var entityDB    = Singletons.Get<EntityDB>();
            var player      = entityDB.PlayerEntities[playerId.ID];
            // This key order defines the entity indexes. RpcInitializeIds sends the same array, so
            // client and server resolve the same index to the same id.
            var entityKeys  = player.Keys.ToArray();
            var stringKeys  = entityKeys.Select(key => key.ToString()).ToArray();

            if (Spawned) RpcInitializeIds(stringKeys);

            for (var i = (byte) 0; i < entityKeys.Length; i++)
            {
                var id = entityKeys[i];
                var entity = player[id];
                // Entities without BattleStats get no StaticEntity, so Get returns null for all
                // their stats.
                if (entity.BattleStats == null) continue;

                var staticEntity = new StaticEntity();
                // Running this again after a reconnect replaces the entity's previous
                // StaticEntity.
                entities[id] = staticEntity;

                for (byte j = 0; j < synchronizedStats.Length; j++)
                {
                    var syncedStat = synchronizedStats[j];

                    var stat = entity.BattleStats.Get(syncedStat);
                    if (stat == null) continue;

                    // The current value is sent before OnChange is hooked, so the client starts
                    // from the server's value.
                    if (Spawned) RpcUpdateEntity(i, j, stat.Value);

                    // These must be copied since i and j are changed each loop
                    var sidx = j;
                    var eidx = i;
                    if (Spawned)
                        stat.OnChange += value => { RpcUpdateEntity(eidx, sidx, value); };
                    staticEntity.Stats[syncedStat] = stat;
                }
            }

            RpcDone();
            // Fired on the server as well, because RpcDone only runs on clients.
            OnStatsLoaded.Fire();
        }

        [ClientRpc]
        private void RpcDone()
        {
            OnStatsLoaded.Fire();
        }

        [ClientRpc]
        private void RpcInitializeIds(string[] newEntityIds)
        {
            entityIds = newEntityIds;
        }

        [ClientRpc]
        private void RpcUpdateEntity(byte entityIdx, byte statIdx, float value)
        {
            // This relies on RpcInitializeIds having set entityIds before any update arrives.
            var entityId = entityIds[entityIdx];
            var stat = synchronizedStats[statIdx];

            // We have to call Create just to make sure that it exists, even if we're about to change the value.
            var statValue = CreateStatValue(entityId, stat);
            statValue.SetClientValue(value, false);
        }


        

        /// <summary>
        /// Gets the stat for the given entity
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="statId"></param>
        /// <returns></returns>
        public StatValue Get(string entityId, Stat statId)
        {
            // Returns null for an unknown entity or stat, and also for a value flagged Defaulted.
            if (!entities.TryGetValue(entityId, out var staticEntity)) return null;

            if (!staticEntity.Stats.TryGetValue(statId, out var statValue)) return null;
            if (statValue.Defaulted)
            {
                LogError("Entity: '%', Stat '%', You tried to get a stat that something else DependDefaulted on. Can we please get rid of this fffffffffffffff- noise. ", entityId, statId.name);
                return null;
            }
            return statValue;
        }


        /// <summary>
        /// This will retrieve the stat for the given entity, but will defer to the defaultValue if the stat doesn't exist.
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="statId"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public virtual StatValue DependDefaulted(string entityId, Stat statId, float defaultValue)
        {
            // On the server this returns Get's result, which can be null. On a client, a missing
            // stat gets a StatValue holding defaultValue. Later RpcUpdateEntity calls write into
            // that same object, because CreateStatValue reuses it.
            var stat = Get(entityId, statId);
            // If we're the server, it should exist since we use full access check for battles.
            if (NetworkServer.active) return stat;
            // The server will sometimes allow access to access full access stats (like StatSet), so we check here.
            if (stat != null) return stat;

            stat = CreateStatValue(entityId, statId);
            stat.SetClientValue(defaultValue, true);
            return stat;
        }



        /// <summary>
        /// Gets or creates at both levels, so it never returns null.
        /// </summary>
        private StatValue CreateStatValue(string entityId, Stat statId)
        {
            if (!entities.TryGetValue(entityId, out var staticEntity))
            {
                staticEntity = new StaticEntity();
                entities[entityId] = staticEntity;
            }

            if (!staticEntity.Stats.TryGetValue(statId, out var statValue))
            {
                statValue = new StatValue(statId);
                staticEntity.Stats[statId] = statValue;
            }
            return statValue;
        }


        private class StaticEntity
        {
            public readonly Dictionary<Stat, StatValue> Stats = new Dictionary<Stat, StatValue>();
        }
    }
}
