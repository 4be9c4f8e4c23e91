/*
 * Shows the value of one statistic, chosen by name through key, in a localized text.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public class PlayerStatisticDisplay : PlayerDependency {
        [SerializeField] private string key = null;
        [SerializeField] private LocalizedTextSetter text = null;

        protected override void Setup(PlayerProfileData player) {
            base.Setup(player);
            // The list is searched each time the placeholder is evaluated, not once at Setup; a
            // statistic named key must exist then, since FirstOrDefault yields null otherwise.
            text.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => player.PlayerStatistics.FirstOrDefault(value => value.Name == key).Value);
        }
    }
}
