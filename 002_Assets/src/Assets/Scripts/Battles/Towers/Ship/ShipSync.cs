/*
 * Keeps the ship's match-start activation in step across the network. The server hooks lifecycle
 * events and reveals the ship once ships are placed. At match start the server activates the
 * listed objects locally, records that in a synced flag and tells clients to do the same through
 * an RPC. Clients that connect after the RPC read the flag in OnStartClient and replay the
 * activation.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Towers.Revealing;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Activating;
using DG.Tweening;
using RalneVia;
using RalneVia.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Ship {
    public class ShipSync : DJNetworkBehaviour {
        [SerializeField]
        EmptyEvent onMatchStart;
        [SerializeField]
        Object[] enableMatchStart;
        [SerializeField]
        BootstrapId visualID;
        [ComponentRef]
        Bootstrapper boot;
        [ComponentRef]
        EntityRevealer revealer;
        [ComponentRef]
        Assets.Scripts.Spine.SpineController spine;

        [SingletonRef]
        ShipPlacementChecker shipChecker;
        [SingletonRef]
        GameLifeCycle gameLifeCycle;

        /// <summary>
        /// Synced to clients so a late joiner learns that activation has already happened.
        /// </summary>
        [SyncVar]
        bool ranEnabled;

        void EnableOnMatchStart () {
            // Only the server sets the flag and sends the RPC; a client running this from the RPC
            // just activates the objects and invokes the event.
            if (NetworkServer.active) {
                ranEnabled = true;
                RpcEnableOnMatchStart ();
            }
            Activator.SetActive (gameObject, enableMatchStart, true);
            onMatchStart.Invoke ();
        }

        [ClientRpc]
        void RpcEnableOnMatchStart () {
            EnableOnMatchStart ();
        }

        public override void OnStartClient () {
            // Puts the skeleton into its idle animation before replaying the activation for a
            // client that joined mid-match.
            if (ranEnabled) {
                spine.SetIdleNonCinematicAnimation ();
                EnableOnMatchStart ();
            }
        }

        void Start () {
            if (NetworkServer.active) {
                gameLifeCycle.OnShipsPlaced += revealer.Reveal;
                gameLifeCycle.OnMatchStart += EnableOnMatchStart;
                // Reports this ship to the placement checker once, from the server.
                shipChecker.ShipPlaced ();
            }

            revealer.OnReveal.Event += OnReveal;
        }

        void OnReveal () {
            // When the ship is revealed, advances the visual's skeleton by the current frame time.
            SkeletonAnimation anim = boot.Get (visualID).GetComponentInChildren<SkeletonAnimation> ();
            anim.Update (Time.deltaTime);
        }
    }
}
