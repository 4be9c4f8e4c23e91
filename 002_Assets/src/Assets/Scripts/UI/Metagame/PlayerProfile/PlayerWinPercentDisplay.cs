/*
 * Shows the player's win rate from the "Wins" and "Games Played" statistics.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public class PlayerWinPercentDisplay : PlayerDependency {
        [SerializeField] private LocalizedTextSetter text = null;

        protected override void Setup(PlayerProfileData player) {
            base.Setup(player);
            // A missing statistic counts as 0.
            var winsStat = player.PlayerStatistics.FirstOrDefault(stat => stat.Name == "Wins")?.Value ?? 0;
            var gamesStat = player.PlayerStatistics.FirstOrDefault(stat => stat.Name == "Games Played")?.Value ?? 0;
            // The float cast avoids integer division: 3 wins over 12 games gives 0.25, not 0. Zero
            // games gives 0 rather than dividing by zero; the value is a fraction, not a
            // percentage.
            float winrate = gamesStat != 0 ? (float)winsStat / gamesStat : 0;
            text.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => winrate);
        }
    }
}
