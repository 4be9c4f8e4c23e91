/*
 * Holds the player object that owns an entity as a synced field whose hook stores it and fires
 * OnSetPlayer on clients.
 */
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities {
    public partial class PlayerReference : DJNetworkBehaviour {
        [SyncVar(hook = nameof(SetPlayer))]
        GameObject player;
        public OneTimeEvent<GameObject> OnSetPlayer;

        public PlayerReference() {
            OnSetPlayer = new OneTimeEvent<GameObject>();
        }

        public GameObject Player {
            get {
                return player;
            }
            private set {
                player = value;
            }
        }

        public void SetPlayer(GameObject newPlayer) {
            // Null players are rejected by assertion.
            Assert(newPlayer != null, "Tried to set player to null.");

			Player = newPlayer;
            OnSetPlayer.Fire(Player);
        }

        /// <summary>
        /// Runs the hook by hand for a player already set when the client starts, so OnSetPlayer
        /// fires there too.
        /// </summary>
        public override void OnStartClient() {
            if (Player != null) {
                SetPlayer(Player);
            }
        }
    }
}
