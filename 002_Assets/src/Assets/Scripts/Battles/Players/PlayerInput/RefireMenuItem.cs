/*
 * Menu item that triggers a target's ability again. Select accepts any non-null target with an
 * AbilityManager, DeSelect does nothing, and Activate passes the target to
 * UserAbilityInput.CmdActivate.
 */
using Assets.Scripts.Battles.Players.PlayerInput.MenuItems;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Players.PlayerInput
{
    public class RefireMenuItem : UserMenuItem {
        [ComponentRef] private UserAbilityInput abilityInput;

        public override bool Select(GameObject target) {
            if (target == null) {
                return false;
            }

            AbilityManager manager = target.GetComponent<AbilityManager>();
            if (manager == null) {
                return false;
            }
            
            return true; //I can always activate a refire button!
        }

        public override void DeSelect(GameObject target) {
        }

        public override void Activate(GameObject target) {
            abilityInput.CmdActivate(target);
        }
    }
}
