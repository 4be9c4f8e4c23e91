/*
 * Keeps the listed objects hidden until a player profile arrives, then shows them.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    public partial class PlayerHideOnAwakeMissingDisplay : PlayerDependency {
        [SerializeField] private GameObject[] toHide = null;

        /// <summary>
        /// Runs on every enable, before Start subscribes; after a re-enable the targets stay hidden
        /// until Player is assigned again.
        /// </summary>
        void OnEnable() {
            foreach(GameObject target in toHide) {
                target.SetActive(false);
            }
        }

        protected override void Setup(PlayerProfileData player) {
            base.Setup(player);
            foreach(GameObject target in toHide) {
                target.SetActive(true);
            }
        }
    }
}
