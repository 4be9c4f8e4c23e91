/*
 * Handles dragging items out of the hotbar with the mouse. A press over an interactable hotbar
 * entry while idle starts placement. On each later frame, releasing while placing either cancels
 * or places the item depending on whether the pointer is over the hotbar backing. Otherwise the
 * frame only updates the would-place flag.
 */
using Assets.Scripts.UI.Hotbar;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.PlayerInput {
    public class HotbarDragPlacement : DJBehaviour {
        [ComponentRef] private UserHotbarInput input;
        [ComponentRef] private UserInputState state;

        private void Update() {
            // Nothing runs until the hotbar input reports ready.
            if (!input.Ready) {
                return;
            }

            if (Input.GetMouseButtonDown(0) && state.State == State.Idle) {
                var hotbarItem = PlayerInput.UIRaycast<HotbarEntryHitbox>();

                if (hotbarItem == null) {
                    return;
                }

                if (hotbarItem.Root.Interactable) {
                    input.StartPlacement(hotbarItem.Root);
                }
            }

            // settingDown is true only on the release frame while in the Placing state. Over the
            // backing it ends placement with false, and anywhere else it places the item.
            bool settingDown = Input.GetMouseButtonUp(0) && state.State == State.Placing;
            var hotbar = PlayerInput.UIRaycast<HotbarBacking>();
            
            if (hotbar == null) {
                if (settingDown) {
                    input.PlaceItem();
                } else {
                    input.SetWouldPlaceItem(true);
                }
            } else {
                if (settingDown) {
                    input.EndPlacement(false);
                } else {
                    input.SetWouldPlaceItem(false);
                }
            }
        }
    }
}
