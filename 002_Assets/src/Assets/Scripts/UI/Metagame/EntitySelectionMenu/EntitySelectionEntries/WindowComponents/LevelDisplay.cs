/*
 * Shows the player's level for the window's entry, read lazily from the entry's player data each
 * time the label updates. Setup is registered through EntitySelectionDependant, so it runs again
 * whenever the window's entry changes.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents {
    public class LevelDisplay : EntitySelectionDependant {
        [SerializeField] private LocalizedTextSetter levelLabel;

        protected override void Setup(EntitySelectionEntry entry) {
            base.Setup(entry);

            levelLabel.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => entry.Data.PlayerData.CustomData.Level.value);
        }
    }
}
