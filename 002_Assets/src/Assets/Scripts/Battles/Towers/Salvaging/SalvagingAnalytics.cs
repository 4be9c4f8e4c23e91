/*
 * When the observed Salvager fires OnSalvage, this bumps the player's Towers Salvaged counter and
 * sends a Tower Salvaged analytics event with the lobby id, tower name, age, buff state and
 * activation count. The components and start time are captured once in Setup and read inside the
 * handler.
 */
using UnityEngine;
using RalneVia;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Utilities;
using System.Collections.Generic;
using Assets.Scripts.Battles.Towers.Abilities;
using Assets.Scripts.Battles.BuffZones;
using Assets.Scripts.PlayFab;
using UnityEngine.Analytics;
using RalneVia.Utils;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Towers.Salvaging
{
    [AnalyticsTag]
    public class SalvagingAnalytics : Analyzer<Salvager>
    {
        protected override void Setup()
        {
            var serverSettings = PlayFabServerSettings.Instance;
            var buffed = GetComponent<BuffZoneUser>();
            var ability = GetComponent<AbilityManager>();
            // The reported age is measured from when Setup ran.
            float age = Time.time;

            Subject.OnSalvage += () =>
            {
                Stats.Increment(PlayerID, "Towers Salvaged", 1);
                Analytics.CustomEvent("Tower Salvaged", new Dictionary<string, object>
                {
                    { "session id", serverSettings.LobbyId },
                    { "player", PlayerID },
                    { "name", gameObject.name },
                    { "age", Time.time - age },
                    { "buffed", buffed.Buffed },
                    { "shots fired", ability.ActivationCount },
                    {"death reason", "salvaged" }
                });
            };
        }
    }
}
