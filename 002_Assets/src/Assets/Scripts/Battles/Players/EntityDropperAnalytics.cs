/*
 * Records tower placements for analytics. A timer captures Time.time when the match starts. Each
 * OnEntitySpawned from the EntitySpawner then increments the player's "Towers Placed" stat and
 * sends a "Tower Placed" event with the lobby id, player, object name and seconds since the match
 * started.
 */
using UnityEngine;
using UnityEngine.Analytics;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Players {
  [AnalyticsTag]
  public class EntityDropperAnalytics : Analyzer<EntitySpawner> {
    protected override void Setup() {
      var timer = 0f;
      var lifeCycle = Singletons.Get<GameLifeCycle>();
      var serverSettings = PlayFabServerSettings.Instance;
      lifeCycle.OnMatchStart.Event += () => timer = Time.time;
      Subject.OnEntitySpawned += (g) => {
                                Stats.Increment(PlayerID, "Towers Placed", 1);
                                Analytics.CustomEvent("Tower Placed", new System.Collections.Generic.Dictionary<string, object> {
                                  { "session id", serverSettings.LobbyId },
                                  { "player", PlayerID },
                                  { "name", g.name },
                                  { "time", (Time.time - timer) }
                                });
                              };
    }
  }
}
