/*
 * Counts teleports through this portal and, when its Health dies, sends one "Portal Death"
 * analytics event with the lobby id, the player and the total.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using UnityEngine;
using UnityEngine.Analytics;

namespace Assets.Scripts.Battles.Towers.Portal
{
    ///<summary>
    /// Sends portal data to analytics
    ///</summary>
    public class PortalAnalytics : Analyzer<Portal>
    {

        protected override void Setup()
        {
            // Both callbacks capture this local counter, so each portal instance keeps its own
            // count from Setup onward.
            var teleportCount = 0;
            var health = GetComponent<Health>();
            var serverSettings = PlayFabServerSettings.Instance;

            Subject.OnTeleport.Add((GameObject obj) =>
            {
                teleportCount++;
            });

            health.OnDeath.Add(() =>
            {
                Analytics.CustomEvent("Portal Death", new Dictionary<string, object>
                {
                    { "session id",             serverSettings.LobbyId},
                    { "player",                 PlayerID },
                    { "total teleported",       teleportCount }
                });
            });
        }
    }
}
