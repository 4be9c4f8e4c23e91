/*
 * Tracks whether a client should reconnect to its match, and tells clients when the server shuts
 * down on an error. On a client, DoReconnect is switched on once every player has spawned and off
 * at the match end. On a server, an error shutdown sends an RPC that cancels the battle load and
 * queues a sudden-shutdown information popup.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI.Popup;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles
{
    public class ClearSecretAfterGame : DJNetworkBehaviour
    {
        [SerializeField]
        private PopupID InformationModal;

        // Start is called before the first frame update
        private void Start()
        {
            // A host, with both client and server active, takes only the client branch, so it does
            // not subscribe to the error shutdown.
            if (NetworkClient.active)
            {
                Singletons.Get<PlayerSpawner>().OnAllPlayersSpawned.Event += () =>
                {
                    PlayFabMatchmaking.DoReconnect = true;
                };
                    
                Singletons.Get<GameLifeCycle>().OnMatchEnd.Event += (winner =>
                {
                    PlayFabMatchmaking.DoReconnect = false;
                });
            } else if (NetworkServer.active)
            {
                NetworkingManager.Instance.OnServerErrorShutdown += error =>
                {
                    CallRpcOnServerErrorShutdown();
                };
            }
        }

        [ClientRpc]
        private void RpcOnServerErrorShutdown()
        {
            // The battle load is cancelled before the popup is queued; the popup waits until a
            // PopupManager exists.
            ClientConnectionManager.CancelBattleLoadMetagame();
            
            Singletons.Depend<PopupManager>(manager =>
            {
                manager.QueuePopup(InformationModal, popup =>
                {
                    popup.GetComponent<InformationModalConfigurer>().Configure(
                        InformationModalConfigurer.InformationModalType.SUDDEN_SHUTDOWN,
                        null, null);
                } );
            });
        }

        /// <summary>
        /// The message carries no arguments, so nothing is read before dispatch.
        /// </summary>
        protected static void InvokeRpcRpcOnServerErrorShutdown(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnServerErrorShutdown called on server.");
                return;
            }
            ((ClearSecretAfterGame)obj).RpcOnServerErrorShutdown();
        }

        /// <summary>
        /// Works only on the server. The message holds the two short header values, the RPC's ID
        /// and this object's network ID, and goes to clients on channel 0.
        /// </summary>
        public void CallRpcOnServerErrorShutdown()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcOnServerErrorShutdown called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcOnServerErrorShutdown);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 0, "RpcOnServerErrorShutdown");
        }

        /// <summary>
        /// The static constructor registers InvokeRpcRpcOnServerErrorShutdown under this ID, and
        /// CallRpcOnServerErrorShutdown writes the same ID.
        /// </summary>
        private static int kRpcRpcOnServerErrorShutdown = -171572587;

        static ClearSecretAfterGame()
        {
            NetworkBehaviour.RegisterRpcDelegate(typeof(ClearSecretAfterGame), kRpcRpcOnServerErrorShutdown, InvokeRpcRpcOnServerErrorShutdown);
            NetworkCRC.RegisterBehaviour("ClearSecretAfterGame", 0);
        }

        /// <summary>
        /// No synchronised state of its own.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool wrote = false;
            bool baseWrote = base.OnSerialize(writer, forceAll);
            return wrote || baseWrote;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
