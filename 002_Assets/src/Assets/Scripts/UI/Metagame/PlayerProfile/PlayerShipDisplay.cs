/*
 * Shows the health of the ship entity at the level the player owns it.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public class PlayerShipDisplay : PlayerDependency {
        [SerializeField] private LocalizedTextSetter playerShipHealth = null;
        [SerializeField] private EntityId shipBuilding = null;
        [SerializeField] private Stat healthStat = null;
        private EntityStats stats;

        protected override void Setup(PlayerProfileData player) {
            base.Setup(player);
            EntityDB entityDB = Singletons.Get<EntityDB>();
            // Reads healthStat from the entity's global stats at that level; the inventory must
            // contain an entry whose Name equals shipBuilding.Id, or First throws.
            float shipHealth = entityDB.All[shipBuilding.Id].GlobalStats.ByLevel(healthStat, player.PlayerInventory.First(value => value.Name == shipBuilding.Id).Level);
            // The health is computed once here; the lambda only returns the captured number.
            playerShipHealth.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => shipHealth);
        }

    }
}
