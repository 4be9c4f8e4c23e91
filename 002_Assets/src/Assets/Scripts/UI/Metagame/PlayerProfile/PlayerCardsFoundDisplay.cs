/*
 * Shows how many inventory entries the player owns next to how many entities the entity database
 * holds, by filling two placeholders of a localized text each time a profile is assigned to the
 * sibling PlayerObject.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public class PlayerCardsFoundDisplay : PlayerDependency {

        [SerializeField] private LocalizedTextSetter text = null;
        [SerializeField] private PlaceholderId foundId;
        [SerializeField] private PlaceholderId toFindId;

        protected override void Setup(PlayerProfileData player) {
            base.Setup(player);
            // Counts inventory entries, not distinct names, so two entries with the same Name
            // count twice.
            int found = player.PlayerInventory.Count();
            EntityDB entityDB = Singletons.Get<EntityDB>();
            int toFind = entityDB.All.Keys.Count;
            // Both lambdas capture locals computed above, so the text shows the values from this
            // Setup call until the next profile assignment runs Setup again.
            text.AddReplacementAndUpdate(foundId, () => found);
            text.AddReplacementAndUpdate(toFindId, () => toFind);
        }
    }
}
