/*
 * When the window's entry is set, points the upgrade cost display at that entry and stores the
 * entry on the SpawnUpgradeInfo component.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents {
    public class CostDisplayUpdater : EntitySelectionDependant {
        [SerializeField] private UpgradeCostDisplay cost;
        [SerializeField] private SpawnUpgradeInfo upgradeInfo;

        protected override void Setup(EntitySelectionEntry entry) {
            base.Setup(entry);
            cost.OverrideEntry(entry);
            upgradeInfo.entity = entry;
        }
    }
}
