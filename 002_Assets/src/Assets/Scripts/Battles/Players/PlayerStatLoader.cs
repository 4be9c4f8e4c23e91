/*
 * On the server, loads this player's stats from the cached game data once its PlayFab entry is
 * known.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Utilities.ComponentFiltering;
using Assets.Scripts.Utilities.Extensions;

namespace Assets.Scripts.Battles.Players
{
    /// <summary>
    /// Provides stat information from the server's GameDataCache.
    /// </summary>
    [PlayerTag, StatLoadingTag]
    public class PlayerStatLoader : DJBehaviour
    {
        [ComponentRef]
        private StatLoader stats;

        protected override void Awake()
        {
            base.Awake();
            // Clients never subscribe, so their StatLoader is not filled here.
            if (!NetworkServer.active) { return; }

            GetComponent<PlayerID>()
                .OnPlayerEntrySet.Event += entry =>
                {
                    // Looked up at the moment the entry is set, keyed by the entry's PlayFabId.
                    var cache = Singletons.Get<GameDataCache>();
                    var playerData = cache.Players.VGet(entry.PlayFabId);
                    stats.Load(playerData.Stats);
                };
        }
    }
}
