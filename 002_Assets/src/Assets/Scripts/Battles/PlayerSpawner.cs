/*
 * Creates each match participant's networked objects on the server and reports when all of them
 * exist. Awake adds the decided mode's player count to currentCount. Each StartSpawnPlayer run
 * builds a player object and a user object through SpawnUser, then counts down. The run that
 * reaches zero asks human users to load the entities in use and raises OnAllPlayersSpawned on the
 * server and, by RPC, on clients. ReconnectPlayer keeps an entry's player object and only replaces
 * its user object.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Metagame.Campaign.Selection;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;

namespace Assets.Scripts.Battles
{
    public partial class PlayerSpawner :
        DJNetworkBehaviour, Singleton
    {
        /// <summary>
        /// Compared with the decided game mode to turn on the campaign ordering rules in
        /// StartSpawnPlayer.
        /// </summary>
        [SerializeField]
        private GameMode campaignMode;
        /// <summary>
        /// aiPrefab or userPrefab, chosen by IsAi, gives each entry's user object; playerPrefab
        /// gives the player object that carries Team and PlayerID.
        /// </summary>
        [SerializeField]
        private GameObject aiPrefab;
        [SerializeField]
        private GameObject userPrefab;
        [SerializeField]
        private GameObject playerPrefab;

        /// <summary>
        /// Fired when all players are spawned
        /// </summary>
        public OneTimeEvent OnAllPlayersSpawned = new OneTimeEvent();

        /// <summary>
        /// Fired serverside when a player is spawned
        /// </summary>
        public event Action<GameObject> OnPlayerSpawned;
        /// <summary>
        /// Fired serverside when a player is reconnected.
        /// </summary>
        public event Action<GameObject> OnPlayerReconnected;

        [SingletonRef]
        private PlayFabPlayers players;
        [SingletonRef]
        private EntityDB db;

        //total number of players in game.
        private int playerCount;
        //number of players currently spawned
        private int currentCount;

        public void ReconnectPlayer(PlayFabPlayers.PlayerEntry entry)
        {
            StartCoroutine(StartReconnect(entry));
        }

        /// <summary>
        /// Waits for the connection, then builds a new user object for the existing player object
        /// without spawning it again. It then re-sends the all-spawned notice to clients; clients
        /// that already fired it ignore the repeat because of the Fired check.
        /// </summary>
        private IEnumerator StartReconnect(PlayFabPlayers.PlayerEntry entry)
        {
            Assert(!entry.IsAi, "An AI has had to reconnect..??? Something is weird.");
            while (!entry.Connection.isReady)
            {
                yield return null;
            }
            SpawnUser(entry, entry.PlayerObject, false);
            Assert(entry.Connection.isReady);
            OnPlayerReconnected.Fire(entry.PlayerObject);
            RpcRaiseAllPlayersSpawned();
        }

        //spawns the required player object for the entry.
        //playerObj will be network spawned if networkSpawnPlayer is set
        private void SpawnUser(PlayFabPlayers.PlayerEntry entry, GameObject playerObj, bool networkSpawnPlayer)
        {
            GameObject user;

            if (entry.IsAi)
            {
                user = Instantiate(aiPrefab, Vector3.zero, Quaternion.identity);
            }
            else
            {
                user = Instantiate(userPrefab, Vector3.zero, Quaternion.identity);
            }

            entry.UserObject = user;
            // The user takes its player object's team, which StartSpawnPlayer set from
            // currentCount.
            user.GetComponent<Team>().TeamIdentifier = playerObj.GetComponent<Team>().TeamIdentifier;

            if (!entry.IsAi)
            {
                // Human users become the connection's player controller with id 0, which
                // TeamProximityChecker finds through the connection's playerControllers.
                NetworkServer.ReplacePlayerForConnection(entry.Connection, user, 0);
            }

            if (networkSpawnPlayer)
            {
                NetworkServer.Spawn(playerObj);
            }
            else
            {
                // On reconnect the player object is already on the network, so its observer set is
                // rebuilt instead, letting the new connection be added.
                entry.PlayerObject.GetComponent<NetworkIdentity>().RebuildObservers(false);
            }

            user.GetComponent<PlayerReference>().SetPlayer(playerObj);
        }

        public void SpawnPlayer(PlayFabPlayers.PlayerEntry entry, Action onSpawned)
        {
            StartCoroutine(StartSpawnPlayer(entry, onSpawned));
        }

        public IEnumerator StartSpawnPlayer(PlayFabPlayers.PlayerEntry entry, Action onSpawned)
        {
            Print("starting spawn player %", entry.PlayFabId);

            // TryGet allows CampaignData to be absent; the campaign rules below then apply only
            // when it exists and the mode is the campaign mode.
            var campaignData = Singletons.TryGet<CampaignData>();
            var gm = Singletons.Get<GameModeSync>().GameMode;
            // The campaign level is taken once all its players are validated (CampaignSyncServer), after the first ones' spawns began.
            while (gm == campaignMode && campaignData != null && campaignData.Campaign == null)
            {
                yield return null;
            }

            if (!entry.IsAi)
            {
                while (!entry.Connection.isReady)
                {
                    yield return null;
                }
                // Campaign is non-null here because the loop above waits for it under the same
                // conditions. When the campaign AI is not a true AI, the human waits until the
                // count drops below the full player count, so the AI spawns first; the AI branch
                // below is the mirror case.
                if (gm == campaignMode && campaignData != null && !campaignData.Campaign.AI.IsTrueAi)
                {
                    LogInfo("waiting for ai");
                    while (currentCount == gm.Players)
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                if (gm == campaignMode && campaignData != null && campaignData.Campaign.AI.IsTrueAi)
                {
                    LogInfo("waiting for player");
                    while (currentCount == gm.Players)
                    {
                        yield return null;
                    }
                }
            }

            var playerObj = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            playerObj.name = entry.PlayFabId;
            // The team comes from the count before decrementing: with 2 players the first spawn
            // gets (TeamID)2 and the second (TeamID)1.
            playerObj.GetComponent<Team>().TeamIdentifier = (TeamID)currentCount;
            var playerID = playerObj.GetComponent<PlayerID>();
            playerID.PlayerEntry = entry;
            playerID.Player = playerObj;
            SpawnUser(entry, playerObj, true);

            //set the player object of the entry to the new playerObject
            entry.Spawn(playerObj);
            // Counted down only after both objects exist and the entry points at them, so zero
            // means every entry is complete.
            currentCount--;

            OnPlayerSpawned.Fire(playerObj);
            onSpawned.Fire();

            // Only the run that brings the count to zero reports completion; a mismatch with the
            // PlayFab list is logged but does not stop it.
            if (currentCount == 0)
            {
                if (players.Players.Count != playerCount)
                {
                    LogError("This game mode expects % players, but for some reason there are %!", playerCount, players.Players.Count);
                }
                // Only human user objects are asked to load the entity list through
                // AssetBundleSync.
                foreach (var e in players.Players)
                {
                    //check for AI
                    if (!e.IsAi)
                    {
                        e.UserObject.GetComponent<AssetBundleSync>().
                            LoadEntities(db.EntitiesInUseString);
                    }
                }

                RaiseAllPlayersSpawned();
            }

            Print("done spawning player %", entry.PlayFabId);
        }

        [ClientRpc]
        private void RpcRaiseAllPlayersSpawned()
        {
            RaiseAllPlayersSpawned();
        }

        /// <summary>
        /// Runs at most once per instance because of the Fired check. On the server it first sends
        /// the RPC so clients run this method; there NetworkServer is inactive, so they fire
        /// without re-sending.
        /// </summary>
        private void RaiseAllPlayersSpawned()
        {
            Print("all players are spawned");
            if (!OnAllPlayersSpawned.Fired)
            {
                if (NetworkServer.active)
                {
                    RpcRaiseAllPlayersSpawned();
                }

                OnAllPlayersSpawned.Fire();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register(this);
            if (NetworkServer.active)
            {
                Singletons.Depend<GameModeSync>((g) =>
                {
                    g.OnGameModeDecided += (m) =>
                    {
                        playerCount = m.Players;
                        // Added rather than assigned, so any countdown made before the mode is
                        // decided stays in the total.
                        currentCount += m.Players;
                    };
                });
            }
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<PlayerSpawner>();
            }
        }
    }
}
