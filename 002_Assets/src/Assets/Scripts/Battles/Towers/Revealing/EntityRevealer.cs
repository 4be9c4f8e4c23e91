/*
 * Keeps the listed objects hidden until the entity is revealed, then shows them and fires
 * OnReveal. The server keeps them active from the start. A server-side Reveal sets the synced
 * revealed flag and sends an RPC so clients reveal too, and a client that starts after the reveal
 * reads the synced flag in Start.
 */
using UnityEngine;
using RalneVia;
using RalneVia.Utils;
using UnityEngine.Networking;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities.Activating;

namespace Assets.Scripts.Battles.Towers.Revealing
{
    public class EntityRevealer : DJNetworkBehaviour
    {
        public readonly OneTimeEvent OnReveal = new OneTimeEvent();
        [Tooltip("If true, hidden objects will be shown if owned by the player.")]
        [SerializeField]
        bool showWhenMine;
        [Tooltip("Objects in this array will be hidden until revealed.")]
        [SerializeField]
        Object[] hiddenOnStart;
        [ComponentRef]
        Team team;
        [SyncVar]
        bool revealed;


        private void Start()
        {
            if (revealed)
            {
                if (NetworkClient.active)
                {
                    gameObject.SetActive(hiddenOnStart, true);
                    OnReveal.Fire();
                }
            }
            else
                gameObject.SetActive(hiddenOnStart, NetworkServer.active);

            if (NetworkClient.active)
                team.OnOwnershipSet.Event += OnOwnershipSet;

        }

        /// <summary>
        /// The handler unsubscribes itself so it runs once. Where the server is also active, it
        /// reveals whatever the owner.
        /// </summary>
        private void OnOwnershipSet(Ownership owner)
        {
            team.OnOwnershipSet.Event -= OnOwnershipSet;
            if (team.Mine && showWhenMine || NetworkServer.active)
                Reveal();
        }

        public void Reveal()
        {
            // Repeat calls return early, so the objects are shown and OnReveal fired only on the
            // first call.
            if (revealed)
                return; 

            if(NetworkServer.active)
                RpcReveal();

            revealed = true;
            gameObject.SetActive(hiddenOnStart, true);
            OnReveal.Fire();
        }

        [ClientRpc]
        void RpcReveal()
        {
            Reveal();
        }
    }
}
