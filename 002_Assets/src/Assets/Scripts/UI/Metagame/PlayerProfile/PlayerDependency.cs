using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Utilities;
using RalneVia;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.PlayerProfile {
    /// <summary>
    /// This class is a helper to condense settings up dependent items on the Player Profile.
    /// </summary>
    [RequireComponent(typeof(PlayerObject))]
    public class PlayerDependency : DJBehaviour {
        [ComponentRef] PlayerObject player = null;

        /// <summary>
        /// AddListener runs Setup at once if a profile is already set, then again on each later
        /// assignment.
        /// </summary>
        void Start() {
            player.AddListener(Setup);
        }

        /// <summary>
        /// Overrides may run several times on the same object.
        /// </summary>
        protected virtual void Setup(PlayerProfileData player) { }


    }
}
