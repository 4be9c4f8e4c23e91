/*
 * Sends one "Game Over" analytics event per player at match end. The event holds the outcome for
 * this player's team, record and current gold, match duration, whether overtime happened and the
 * map name. Those values live in local variables captured by the lifecycle and map-spawn handlers
 * that update them as events arrive.
 */
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using UnityEngine;
using UnityEngine.Analytics;

namespace Assets.Scripts.Battles.Players
{
    public class PlayerGameEndAnalytics : Analyzer<PlayerCurrency> {
        protected override void Setup() {
            // These locals are captured by the handlers below, so they keep their values between
            // events.
            float timer = 0;
            bool overtime = false;
            string mapName = string.Empty;
            var gameLifecycle = Singletons.Get<GameLifeCycle>();
            var mapSpawner = Singletons.Get<MapSelector>();
            PlayFabServerSettings serverSettings = PlayFabServerSettings.Instance;
            
            mapSpawner.OnMapSpawned.Event += map => {
                mapName = map.name;
            };
            
            gameLifecycle.OnMatchStart += () => {
                // Duration is Time.time at end minus this start time. For example, a match
                // starting at 30 s and ending at 330 s reports 300. If start never fires, timer
                // stays 0 and the duration runs from startup.
                timer = Time.time;
            };
            
            gameLifecycle.OnMatchOvertime += () => {
                overtime = true;
            };

            gameLifecycle.OnMatchEnd.Event += winner => {
                TeamID thisTeamID = GetComponent<Team>().TeamIdentifier;
                string teamWin;

                // The outcome matches against this object's team: its own ID gives Win,
                // TeamID.None gives Draw and any other team gives Loss.
                if (winner == thisTeamID) {
                    teamWin = "Win";
                } else {
                    teamWin = winner == TeamID.None ? "Draw" : "Loss";
                }

                Analytics.CustomEvent("Game Over", new System.Collections.Generic.Dictionary<string, object> {
                    {"session id", serverSettings.LobbyId},
                    {"player", PlayerID},
                    {"max gold", Subject.RecordCurrency},
                    {"current gold", Subject.Currency},
                    { "winner", teamWin},
                    { "duration", Time.time - timer },
                    { "overtime", overtime },
                    { "map", mapName}
                });
            };
        }
    }
}
