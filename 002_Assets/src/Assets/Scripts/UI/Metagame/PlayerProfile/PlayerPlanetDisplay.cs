/*
 * Shows the player's planet image and name, chosen by the "Planet" statistic used as an index into
 * the planetData array.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public class PlayerPlanetDisplay : PlayerDependency {
        [SerializeField] private Image playerPlanetImage = null;
        [SerializeField] private LocalizedTextSetter playerPlanetName = null;
        [SerializeField] private PlanetPair[] planetData = null;

        protected override void Setup(PlayerProfileData player) {
            base.Setup(player);
            // PlayerStatistics must not be null here; a missing "Planet" entry falls back to index
            // 0.
            var planetStatistic = player.PlayerStatistics.FirstOrDefault(v => v.Name == "Planet");
            int planetValue = planetStatistic != null ? planetStatistic.Value : 0;
            // The value must lie within 0 to planetData.Length - 1; for example, Planet = 2
            // selects the third pair.
            playerPlanetImage.sprite = planetData[planetValue].image;
            playerPlanetName.ContentId = planetData[planetValue].title;
        }

        /// <summary>
        /// Serializable so the image and title pairs can be filled in the inspector.
        /// </summary>
        [System.Serializable]
        struct PlanetPair {
            public ContentId title;
            public Sprite image;
        }
    }
}
