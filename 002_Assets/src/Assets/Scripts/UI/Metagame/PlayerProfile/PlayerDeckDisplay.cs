/*
 * Rebuilds a grid of card tiles from the player's current deck, one tile per deck entry, each
 * showing the entity and the level the player owns it at.
 */
using Assets.Scripts.Battles.Entities.Data;
using PlayFab.ClientModels;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public partial class PlayerDeckDisplay : PlayerDependency {
        [SerializeField] private Transform deckGrid = null;
        [SerializeField] private GameObject cardPrefab = null;

        protected override void Setup(PlayerProfileData player) {
            base.Setup(player);
            // Clears the tiles of any earlier Setup, since Setup runs again on every profile
            // assignment; Unity destroys them at the end of the frame, so they still sit in the
            // grid while the new ones are added.
            foreach(Transform child in deckGrid) {
                Destroy(child.gameObject);
            }
            EntityDB entityDB = Singletons.Get<EntityDB>();
            foreach(string card in player.CurrentDeck) {
                GameObject cardObject = Instantiate(cardPrefab, deckGrid);
                SimpleCardObject simpleCardObject = cardObject.GetComponent<SimpleCardObject>();
                // Each deck name must be a key of EntityDB.All and must match the Name of some
                // inventory entry, or First throws.
                simpleCardObject.Setup(entityDB.All[card],
                    player.PlayerInventory.First(s => s.Name == card).Level
                );
            }
        }
    }
}
