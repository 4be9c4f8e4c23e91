/*
 * Keeps the battle's list of players, each entry tying a PlayFab id and player record to its
 * network connection and, once spawned, its player object. Entries are found by id, by connection
 * or by any predicate. The first match wins, and null means none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles;
using HeliumMetagame.DataModels;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.PlayFab {
    public class PlayFabPlayers : DJBehaviour, Singleton {
        public class PlayerEntry {
            public readonly OneTimeEvent<GameObject> OnSpawn = new OneTimeEvent<GameObject>();

            public string PlayFabId { get; private set; }
            public Player Player { get; private set; }
            public NetworkConnection Connection { get; set; }
            public bool IsAi { get; private set; }
            public GameObject PlayerObject { get; private set; }
            public GameObject UserObject { get; set; }
            public float DisconnectTimer { get; set; }
            public bool AssetBundlesAreReady { get; set; }

            /// <summary>
            /// AI entries are made without a connection, so their Connection stays null.
            /// </summary>
            public PlayerEntry(string playFabId, Player player, NetworkConnection connection = null, bool isAi = false) {
                PlayFabId = playFabId;
                Player = player;
                Connection = connection;
                IsAi = isAi;
            }

            /// <summary>
            /// PlayerObject is set before OnSpawn fires, so listeners can already read it.
            /// </summary>
            public void Spawn(GameObject playerObject) {
                PlayerObject = playerObject;
                OnSpawn.Fire(playerObject);
            }
        }

        /// <summary>
        /// Nothing here prevents two entries with the same id; lookups then return the earlier one.
        /// </summary>
        public List<PlayerEntry> Players { get; } = new List<PlayerEntry>();

        protected override void Awake() {
            base.Awake();
            Singletons.Register(this);
        }

        private void OnDestroy() {
            if (!App.Closing) {
                Singletons.Remove<PlayFabPlayers>();
            }
        }

        public PlayerEntry GetPlayer(string playFabId) {
            return GetPlayer(p => p.PlayFabId == playFabId);
        }

        public PlayerEntry GetPlayer(NetworkConnection connection) {
            // Entries without a connection, such as AI ones, compare equal to null, so a null
            // argument returns the first of them.
            return GetPlayer(p => p.Connection == connection);
        }

        public PlayerEntry GetPlayer(Func<PlayerEntry, bool> predicate) {
            // FirstOrDefault yields null when nothing matches, which is how callers tell a new
            // player from a known one.
            return Players.FirstOrDefault(predicate);
        }
    }
}
