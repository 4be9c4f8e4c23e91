/*
 * Menu item that salvages the selected target. While selected, it listens to the target's Salvager
 * and shows the current refund in localized text. Activation sends a command, and the command
 * salvages only when the target's team matches the player's team. The team is taken from the
 * player set on PlayerReference.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers.Salvaging;
using Assets.Scripts.Utilities;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Players.PlayerInput.MenuItems
{
    public class SalvageMenuItem : UserMenuItem {
        [SerializeField] private LocalizedTextSetter refundText;
        private Team team;
        
        public override bool Select(GameObject target) {
            // Selection fails for a null target or one without a Salvager, and DeSelect mirrors
            // the same checks before unsubscribing.
            if (target == null) {
                return false;
            }

            Salvager salvager = target.GetComponent<Salvager>();
            if (salvager == null) {
                return false;
            }

            salvager.OnRefundChange += OnRefundChange;
            OnRefundChange(salvager.Refund); //Accounts for hotbar ghosts having no change fire.
            
            return true;
            
        }

        public override void DeSelect(GameObject target) {
            if (target == null) {
                return;
            }

            Salvager salvager = target.GetComponent<Salvager>();
            if (salvager == null) {
                return;
            }

            salvager.OnRefundChange -= OnRefundChange;
        }

        public override void Activate(GameObject target) {
            CmdSalvage(target.gameObject);
        }

        /// <summary>
        /// As a UNet Command this runs on the server when called from the client, so the team check
        /// and salvage happen there.
        /// </summary>
        [Command]
        private void CmdSalvage(GameObject target) {
            if (target == null) {
                return;
            }
            
            // team is set only when PlayerReference fires OnSetPlayer in Start, so the command
            // requires that to have happened first.
            Assert(team != null);
            if (team.TeamMatches(target.GetComponent<Team>())) {
                target.GetComponent<Salvager>().Salvage();
            }
        }

        protected void Start() {
            GetComponent<PlayerReference>().OnSetPlayer.Event += p => {
                team = p.GetComponent<Team>();
            };
        }

        private void OnRefundChange(int refund) {
            // The lambda captures this call's refund, so the placeholder shows that number until
            // the next change.
            refundText.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => refund);
        }
    }
}
