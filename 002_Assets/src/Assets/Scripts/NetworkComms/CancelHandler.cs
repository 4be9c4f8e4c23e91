using System.Linq;
using Assets.Scripts.PlayFab;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace Assets.Scripts.NetworkComms
{
    /// <summary>
    /// The server's side of a cancelled battle load (message 52): the player leaves the battle and is told so. A battle left without
    /// any player ends with its network manager, as a finished match does.
    /// </summary>
    public class CancelHandler : DJBehaviour
    {
        private const short MsgID = 52;

        private NetworkingManager manager;

        protected override void Awake()
        {
            base.Awake();
            manager = GetComponent<NetworkingManager>();
            // The handler exists only after the server has started.
            manager.OnStartServerEvent.Event += () => NetworkServer.RegisterHandler(MsgID, OnCancel);
        }

        private void OnCancel(NetworkMessage message)
        {
            var players = Singletons.Get<PlayFabPlayers>();
            PlayFabPlayers.PlayerEntry entry = players.GetPlayer(message.conn);
            if (entry != null)
            {
                players.Players.Remove(entry);
                LogInfo("Player % cancelled", entry.PlayFabId);
            }
            // A reply is sent even when the connection has no player entry.
            message.conn.Send(MsgID, new EmptyMessage());

            // This is also true for an empty list, since AI players alone do not keep the battle
            // alive.
            if (!players.Players.Any(p => !p.IsAi))
            {
                Destroy(manager.gameObject);
            }
        }
    }
}
