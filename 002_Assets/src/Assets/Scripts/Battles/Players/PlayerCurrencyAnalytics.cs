/*
 * Mirrors a player's currency into per-player stats and analytics. Positive deltas add to "Earned
 * Gold" and all other deltas add their negation to "Spent Gold". Every value change overwrites
 * "Current Gold". At match end a custom event records the lobby id, the player and the earned,
 * spent and current totals.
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
    [AnalyticsTag]
    public class PlayerCurrencyAnalytics : Analyzer<PlayerCurrency> {
        protected override void Setup() {
            PlayFabServerSettings serverSettings = PlayFabServerSettings.Instance;
            var gameLifecycle = Singletons.Get<GameLifeCycle>();
            Subject.OnCurrencyDelta.Add(delta => {
                // A zero delta takes the else branch and adds 0 to spent.
                if (delta > 0) {
                    Stats.Increment(PlayerID,"Earned Gold", delta);
                } else {
                    Stats.Increment(PlayerID, "Spent Gold", -delta);
                }
            });
            
            Subject.OnCurrencyChange.Add(currency => {
                Stats.Set(PlayerID, "Current Gold", currency);
            });

            // The totals are read when the match-end event fires, so they reflect the final state
            // at that moment.
            gameLifecycle.OnMatchEnd.Event += winner => {
                Analytics.CustomEvent("Match End Currency", new System.Collections.Generic.Dictionary<string, object>{
                    { "session id", serverSettings.LobbyId },
                    {"player", PlayerID},
                    {"earned", Subject.EarnedCurrency},
                    {"spent", Subject.SpentCurrency},
                    {"net value", Subject.Currency}
                });
            };
		}
    }
}
