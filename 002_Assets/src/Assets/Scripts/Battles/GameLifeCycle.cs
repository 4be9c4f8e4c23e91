/*
 * Drives and broadcasts the phases of a networked match: scene load, entrance, ship placement,
 * start, overtime, end, cleanup and return to the metagame. Each phase is exposed as a
 * OneTimeEvent or plain event; on the server the Raise methods for ships placed, start, overtime
 * and end also send a ClientRpc that calls the same method on clients, so every peer fires the
 * same local events. Three SyncVars record how far the match has progressed, and OnStartClient
 * uses them to replay the entrance and start for a client that connects late. Awake registers the
 * singleton, Start waits on the server for all players to spawn before the entrance begins, and
 * OnDestroy tears the match down.
 */
using System;
using System.Xml.Serialization;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.MatchOpening;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Developer;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Battles
{
    public class GameLifeCycle : DJNetworkBehaviour, Singleton
    {
        [SerializeField] private DeveloperOption skipIntro;

        public event Action OnMatchOvertime;
        public event Action OnAllowPlacingShips;
        /// <summary>
        /// startTime is set in RaiseOnMatchStart, after OnMatchStart has fired, so handlers of that
        /// event still read the previous startTime.
        /// </summary>
        public float MatchAge => Time.time - startTime; //only valid once the timer has started

        [SyncVar]
        private bool shipsPlaced;

        [SyncVar] private bool matchStarted;

        /*READINESS*/
        public OneTimeEvent OnReadyForMatchEntrance = new OneTimeEvent();
        public OneTimeEvent OnReadyForMatchEntranceQuick = new OneTimeEvent();

        public OneTimeEvent OnMatchEntranceStart = new OneTimeEvent();
        public OneTimeEvent OnMatchEntranceEnd = new OneTimeEvent();

        public OneTimeEvent OnMatchSceneLoad = new OneTimeEvent();
        public OneTimeEvent OnShipsPlaced = new OneTimeEvent();
        public OneTimeEvent OnMatchStart = new OneTimeEvent();
        public OneTimeEvent<TeamID> OnMatchEnd= new OneTimeEvent<TeamID>();
        
        public OneTimeEvent OnReturnToMeta = new OneTimeEvent();
        public OneTimeEvent OnMatchCleanUp = new OneTimeEvent();

        private float startTime;
        /// <summary>
        /// Static, so it keeps the last gameplay scene's load time even after this object is
        /// destroyed.
        /// </summary>
        public static float GameplayeSceneLoadedTime;
        [SyncVar] private bool allPlayersReady;

        public void RaiseOnAllowPlacingShips()
        {
            OnAllowPlacingShips.FireSlowSafe();
        }

        public void RaiseOnMatchEntranceEnd()
        {
            OnMatchEntranceEnd.FireSlowSafe();
        }

        public void RaiseOnMatchEntranceStart()
        {
            OnMatchEntranceStart.FireSlowSafe();
        }

        /// <summary>
        /// On the server the SyncVar is set before the RPC goes out, so clients that connect later
        /// still learn that ships were placed.
        /// </summary>
        public void RaiseOnShipsPlaced()
        {
            if (NetworkServer.active)
            {
                shipsPlaced = true;
                RpcRaiseOnShipsPlaced();
            }
            OnShipsPlaced.Fire();
        }
        
        /// <summary>
        /// On a client where NetworkServer is inactive, re-entering RaiseOnShipsPlaced only fires
        /// the local event.
        /// </summary>
        [ClientRpc] private void RpcRaiseOnShipsPlaced()
        {
            RaiseOnShipsPlaced();
        }

        public void RaiseOnMatchStart()
        {
            if (NetworkServer.active)
            {
                RpcRaiseOnMatchStart();
            }
            // Set on clients as well as the server; only the server's value is synchronised, which
            // OnStartClient relies on for late joiners.
            matchStarted = true;
            OnMatchStart.Fire();
            startTime = Time.time;
        }

        [ClientRpc] private void RpcRaiseOnMatchStart() => RaiseOnMatchStart();

        public void RaiseOnMatchOvertime()
        {
            OnMatchOvertime.Fire();
            if (NetworkServer.active)
            {
                RpcRaiseOnMatchOvertime();
            }
        }
        
        [ClientRpc] private void RpcRaiseOnMatchOvertime() => RaiseOnMatchOvertime();
        
        /// <summary>
        /// The winner travels through the RPC, so every client's OnMatchEnd handlers receive the
        /// same TeamID.
        /// </summary>
        public void RaiseOnMatchEnd(TeamID winner)
        {
            OnMatchEnd.FireSlowSafe(winner);
            if (NetworkServer.active)
            {
                RpcRaiseOnMatchEnd(winner);
            }
        }

        public void RaiseOnMatchCleanUp()
        {
            OnMatchCleanUp.Fire();
        }

        [ClientRpc] private void RpcRaiseOnMatchEnd(TeamID winner) => RaiseOnMatchEnd(winner);

        protected override void Awake()
        {
            // Records the time at which the gameplay scene object came alive, before other objects
            // can look this singleton up.
            GameplayeSceneLoadedTime = Time.time;
            Singletons.Register<GameLifeCycle>(this);
        }

        /// <summary>
        /// quick, or the developer skip option, chooses the short entrance and its quick readiness
        /// event; otherwise the full entrance plays.
        /// </summary>
        private void StartEntrance(bool quick)
        {
            if (NetworkServer.active)
            {
                // Only the server writes this SyncVar; it marks that the entrance has begun so
                // late clients can replay it.
                allPlayersReady = true;
            }

            if (quick || skipIntro.Value)
            {
                OnReadyForMatchEntranceQuick.Fire();
                Singletons.Get<MatchEntrance>().DoShortStart();
            }
            else
            {
                OnReadyForMatchEntrance.Fire();
                Singletons.Get<MatchEntrance>().NormalStart();
            }
        }

        void Start()
        {
            OnMatchSceneLoad.Fire();
            if (NetworkServer.active)
            {
                // Only the server decides when the entrance starts; clients learn of it through
                // the SyncVar checked in OnStartClient.
                Singletons.Depend<PlayerSpawner>(p =>
                {
                    p.OnAllPlayersSpawned.Event += () =>
                    {
                        StartEntrance(false);
                    };
                });
            }
        }

        public override void OnStartClient()
        {
            // Replays progress for a client joining mid-match: if ships were already placed the
            // entrance is shortened, e.g. shipsPlaced true and matchStarted true gives the quick
            // entrance followed by a local match start.
            if (allPlayersReady)
            {
                StartEntrance(shipsPlaced);
                if (matchStarted)
                {
                    RaiseOnMatchStart();
                }
            }
        }

        void OnDestroy()
        {
            // Teardown is skipped while the application is closing; otherwise time scale is
            // restored to 1 before the return-to-meta and cleanup events fire.
            if (!App.Closing)
            {
                Singletons.Remove<GameLifeCycle>();
                Time.timeScale = 1;
                OnReturnToMeta.Fire();
                RaiseOnMatchCleanUp();
                ApplicationLifeCycle.RaiseOnReturnToMetagame();
            }
        }
    }
}
