/*
 * Sends a Shield Death analytics event when the observed Health dies, with the lobby id, the
 * player and the damage the tower's ShieldAbility took, read at the moment of death rather than at
 * setup.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Towers.Abilities;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace Assets.Scripts.Battles.Towers.Shield
{
    public class ShieldAnalytics : Analyzer<Health>
    {
        protected override void Setup()
        {
            var serverSettings = PlayFabServerSettings.Instance;
            ShieldAbility shield = GetComponent<ShieldAbility>();

            Subject.OnDeath.Add(() =>
            {
                Analytics.CustomEvent("Shield Death", new Dictionary<string, object>
            {
                {"session id", serverSettings.LobbyId },
                {"player", PlayerID},
                {"total damage blocked", shield.ShieldDamageTaken}
            });
            });
        }
    }
}
