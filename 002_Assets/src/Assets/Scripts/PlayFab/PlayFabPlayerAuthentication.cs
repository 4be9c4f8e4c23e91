/*
 * On a battle server, add-player messages go to OnAddPlayer once the networking manager's server
 * has started. OnAddPlayer reads the join message and checks the session ticket from its secure
 * packet with PlayFab's server API. A player already in PlayFabPlayers gets the new connection and
 * is respawned through PlayerSpawner. A new player's record is loaded and handed to AddPlayer,
 * which lists the entry and raises OnPlayerValidated. If either asynchronous step fails, the
 * connection is dropped.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Metagame;
using Assets.Scripts.NetworkComms;
using global::PlayFab;
using global::PlayFab.Json;
using global::PlayFab.ServerModels;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine.Networking;

namespace Assets.Scripts.PlayFab {
    /// <summary>
    /// Validates the players that connect to the battle server and announces each one
    /// </summary>
    public class PlayFabPlayerAuthentication : DJBehaviour, Singleton {
        public event Action<PlayFabPlayers.PlayerEntry> OnPlayerValidated;

        protected override void Awake() {
            base.Awake();
            Singletons.Register(this);
            NetworkingManager.Instance.OnStartServerEvent.Event += () => NetworkServer.RegisterHandler(MsgType.AddPlayer, OnAddPlayer);
        }

        private void OnDestroy() {
            Singletons.Remove<PlayFabPlayerAuthentication>();
        }

        // A player of the battle (one who joined, or its AI opponent) is in
        public void AddPlayer(PlayFabPlayers.PlayerEntry entry) {
            // The entry is listed before the event fires, so listeners can already find it through
            // GetPlayer.
            Singletons.Get<PlayFabPlayers>().Players.Add(entry);
            LogInfo("Player % validated", entry.PlayFabId);
            OnPlayerValidated.Fire(entry);
        }

        // A client asks to join with its secure packet: the session in it must be the player's own
        private void OnAddPlayer(NetworkMessage message) {
            NetworkConnection connection = message.conn;
            // The first field of an add-player message is the player controller id; it is read and
            // dropped so that the reader sits at the extra message bytes.
            message.reader.ReadInt16();
            var join = new PlayFabDataMessage();
            join.Deserialize(new NetworkReader(message.reader.ReadBytesAndSize()));
            var packet = JsonWrapper.DeserializeObject<Dictionary<string, string>>(join.SecurePacket.SecurePacket);

            string ticket;
            // If the packet holds no SessionTicket key, ticket stays null and the request is still
            // sent with it.
            packet.TryGetValue("SessionTicket", out ticket);
            PlayFabServerAPI.AuthenticateSessionTicket(new AuthenticateSessionTicketRequest { SessionTicket = ticket }, result => {
                string playFabId = result.UserInfo.PlayFabId;
                var players = Singletons.Get<PlayFabPlayers>();
                PlayFabPlayers.PlayerEntry known = players.GetPlayer(playFabId);
                // Players are matched by PlayFab id, so a returning player keeps the existing
                // entry with only its connection replaced. No second entry is made and
                // OnPlayerValidated is not raised again.
                if (known != null) {
                    // A player of this battle whose link dropped comes back to it
                    LogInfo("Player % reconnected", playFabId);
                    known.Connection = connection;
                    Singletons.Get<PlayerSpawner>().ReconnectPlayer(known);
                    return;
                }

                // Only new players reach this point. The deck a player asked for is written to the
                // shared AI request, so each new joiner overwrites the previous one's deck. The
                // map choice is passed on only when a RandomMapSelector is registered.
                BattleDataLoader.AiRequest.Deck = join.RequestedDeck;
                RandomMapSelector maps = Singletons.TryGet<RandomMapSelector>();
                if (maps != null) {
                    maps.Request(join.SelectedMap);
                }
                // The entry exists only once the record has loaded; if loading fails, the client
                // is disconnected and never listed.
                Singletons.Get<ServerPlayerLoader>().LoadPlayer(playFabId, player => {
                    AddPlayer(new PlayFabPlayers.PlayerEntry(playFabId, player, connection));
                }, error => {
                    LogWarning("Refused player %, whose record could not be read: %", playFabId, error.ErrorMessage);
                    connection.Disconnect();
                });
            }, error => {
                LogWarning("Refused a player: %", error.ErrorMessage);
                connection.Disconnect();
            });
        }
    }
}
