/*
 * Sends one analytics record per Health subject, when the subject dies or the match ends,
 * whichever comes first. Setup caches the server settings, the optional buff and ability
 * components, the start time and the object's name. subjectEvent then increments the player's
 * Towers Died stat and sends a custom event with session, player, name, lifetime, buff state,
 * activation count and reason.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.BuffZones;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Analytics;

namespace Assets.Scripts.Battles.Entities.Healths {
    [AnalyticsTag]
    public class HealthAnalytics : Analyzer<Health> {
        PlayFabServerSettings serverSettings;

        BuffZoneUser buffed;
        AbilityManager ability;

        float age;
        string nameCache;

        /// <summary>
        /// Set by the first report so the later trigger is ignored.
        /// </summary>
        bool died;

        protected override void Setup() {
            serverSettings = PlayFabServerSettings.Instance;
            buffed = GetComponent<BuffZoneUser>();
            ability = GetComponent<AbilityManager>();

            age = Time.time;
            nameCache = name;

            Singletons.Get<GameLifeCycle>().OnMatchEnd.Event += (team => {
                subjectEvent("match end");
            });

            Subject.OnDeath.Add(() => {
                subjectEvent("no hp");
            });
        }

        void subjectEvent(string deathReason) {
            if (died) {
                return;
            }
            died = true;

            Stats.Increment(PlayerID, "Towers Died", 1);

            // Age is seconds since Setup; missing buff or ability components report false and 0.
            Analytics.CustomEvent("Tower Died", new Dictionary<string, object>() {
                {"session id", serverSettings.LobbyId},
                {"player", PlayerID},
                {"name", nameCache},
                {"age", Time.time - age },
                {"buffed", buffed ? buffed.Buffed : false},
                {"shots fired", ability ? ability.ActivationCount : 0},
                {"death reason", deathReason},
            });
        }
    }
}
