/*
 * Extends the network manager to expose connection lifecycle callbacks as events for other
 * systems, and to connect a client or start the server. The static Instance reads the base class
 * singleton, which Start assigns to this object after registering it with Singletons. Player
 * adding is overridden to do nothing. When the match ends, it destroys its own game object. On
 * clients, an error disconnect during a battle queues a sudden-disconnect popup.
 */
using Assets.Plugins;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.MatchManagement;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Developer;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using System.Collections.Generic;
using DG.Tweening;
using RalneVia.SingletonSystem;
using RalneVia.DJLogging;
using System.Net.Sockets;
using TMPro;
using Assets.Scripts.Utilities.ScriptableValues;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Battles.Spells;
using Assets.External.Localization.Scripts.Localization.Data;

namespace Assets.Scripts.NetworkComms
{
    public class NetworkingManager : DJNetworkManager, Singleton
    {
        [SerializeField] Developer.DeveloperOption automaticBuild;
        [SerializeField] private SceneField mainLoadingScene;

        [SerializeField] private PopupID InformationModalId;
        [SerializeField] private TextMeshProUGUI networkInfoText;

        public event Action OnStartClientEvent;
        public event Action<NetworkConnection> OnServerConnectEvent;
        public event Action OnClientErrorDisconnectEvent;
        public event Action<NetworkConnection> OnServerDisconnectEvent;
        public event Action<string> OnServerErrorShutdown;
        /// <summary>
        /// One-time events that other systems can wait on for server start, server ready and client
        /// connection.
        /// </summary>
        public OneTimeEvent OnStartServerEvent = new OneTimeEvent();
        public OneTimeEvent OnServerReadyEvent = new OneTimeEvent();
        public OneTimeEvent OnClientConnectedEvent = new OneTimeEvent();

        /// <summary>
        /// Time.time at the start of ConnectClient, used by OnClientConnect to log how long
        /// connecting took.
        /// </summary>
        public float ConnectionStartTime;

        public static NetworkingManager Instance
        {
            get
            {
                return NetworkManager.singleton as NetworkingManager;
            }
        }

        public void ConnectClient()
        {
            // The developer option may be unassigned, hence the check on the reference before
            // reading its value.
            if (automaticBuild && automaticBuild.Value)
            {
                LogInfo("This was an automatic build! Setting network address to build pipeline server.");
                networkAddress = "192.168.0.16";
            }

            LogInfo("Connecting to %:%", networkAddress, networkPort);

            // The info text is optional and only updated when assigned.
            if (networkInfoText != null)
            {
                networkInfoText.text = "Connected to IP : " + networkAddress + " : Port : " + networkPort.ToString();
            }
            ConnectionStartTime = Time.time;

            StartClient();
        }

        public override void OnServerReady(NetworkConnection conn)
        {
            base.OnServerReady(conn);
            OnServerReadyEvent.Fire();
        }

        /// <summary>
        /// Both overloads are empty, so no player object is spawned for a connection here.
        /// </summary>
        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
        }

        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
        {
        }

        public void StartHeliumServer()
        {
            StartServer();
            // Fired after StartServer returns.
            OnStartServerEvent.Fire();
        }

        /// <summary>
        /// Does not call the base method; it only fires the event.
        /// </summary>
        public override void OnStartClient(NetworkClient c)
        {
            OnStartClientEvent.Fire();
        }

        public override void OnClientConnect(NetworkConnection conn)
        {
            LogInfo("Client connected!");
            LogInfo("[TIME] Time to connect to server: %", Time.time - ConnectionStartTime);
            base.OnClientConnect(conn);
            OnClientConnectedEvent.Fire();
        }

        public override void OnServerConnect(NetworkConnection conn)
        {
            OnServerConnectEvent.Fire(conn);
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            OnServerDisconnectEvent.Fire(conn);
            base.OnServerDisconnect(conn);
        }

        /// <summary>
        /// A clean disconnect with lastError Ok is ignored. Only an error fires the event, stops
        /// the client and logs the error when error logging is on.
        /// </summary>
        public override void OnClientDisconnect(NetworkConnection conn)
        {
            if (conn.lastError == NetworkError.Ok)
            {
                return;
            }
            OnClientErrorDisconnectEvent.Fire();
            StopClient();
            if (conn.lastError != NetworkError.Ok)
            {
                if (LogFilter.logError) { LogWarning("ClientDisconnected due to error: %", conn.lastError); }
            }
        }

        /// <summary>
        /// Subscribed in Start. Destroying the object triggers OnDestroy, which removes the
        /// singleton and this subscription.
        /// </summary>
        private void OnMatchEnd(TeamID winner)
        {
            Destroy(gameObject);
        }

        void OnDestroy()
        {
            // Cleanup is skipped while the app is closing.
            if (!App.Closing)
            {
                Singletons.Remove<NetworkingManager>();
                GameLifeCycle lifeCycle = Singletons.TryGet<GameLifeCycle>();
                if (lifeCycle)
                {
                    lifeCycle.OnMatchEnd.Event -= OnMatchEnd;
                }
            }
        }

        void Start()
        {
            // The callback receives GameLifeCycle through Singletons.Depend and hooks match end to
            // OnMatchEnd.
            Singletons.Depend<GameLifeCycle>(g =>
            {
                g.OnMatchEnd.Event += OnMatchEnd;
            });

            Singletons.Register<NetworkingManager>(this);
            Singletons.Depend<ApplicationLifeCycle>(lifeCycle =>
            {
                // Checked when ApplicationLifeCycle becomes available; only a process without an
                // active server attaches the popup handler.
                if (!NetworkServer.active)
                {
                    OnClientErrorDisconnectEvent += () =>
                    {
                        Singletons.Depend<PopupManager>(popupManager =>
                        {
                            // The popup appears only if the application is in the Battle state at
                            // the moment of the disconnect.
                            if (lifeCycle.CurrentState == ApplicationState.Battle)
                            {
                                popupManager.QueuePopup(InformationModalId, popup =>
                                {
                                    popup.GetComponent<InformationModalConfigurer>().Configure(InformationModalConfigurer.InformationModalType.SUDDEN_DISCONNECT);
                                });
                            }
                        });
                    };
                }
            });
            // Makes Instance return this object.
            NetworkManager.singleton = this;
        }
    }
}
