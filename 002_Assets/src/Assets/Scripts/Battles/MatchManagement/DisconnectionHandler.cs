/*
 * Tracks a player dropping out of a networked battle and gives each team's player a countdown to
 * return; if the count reaches zero, the server kills that team's ship. On the server, Awake hooks
 * the networking manager's disconnect event and the player spawner's spawn and reconnect events.
 * These set or clear each team's disconnected SyncVar, and Update turns elapsed time into
 * whole-second timer decrements. SyncVar hooks carry the flags and timers to clients, where they
 * toggle each team's disconnect panel and refresh its localized countdown. Clients bind those
 * panels in OnStartClient whenever the camera flip setting fires, and RPCs show name-based pop-up
 * messages.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.MessagePopUp;
using Assets.Scripts.Battles.PlayerInfo;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI.NestedUIFramework;
using Assets.Scripts.UI.ProgressIndicator;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.MatchManagement
{
    public class DisconnectionHandler : DJNetworkBehaviour, Singleton
    {
        /// <summary>
        /// Seconds the pop-up stays on screen; ShowMessage passes it straight to MessagePopUp as
        /// the duration.
        /// </summary>
        [SerializeField]
        private float messageShowLength = 4.0f;  

        [SerializeField]
        private ContentId disconnectMessageId;

        [SerializeField]
        private ContentId reconnectMessageId;

        /// <summary>
        /// Set on clients only after the flip event fires and the display singleton exists; until
        /// then the disconnected hooks leave the UI alone.
        /// </summary>
        private ProgressIndicatorDisplay display;

        // Singletons injected from events
        private PlayerSpawner spawner;

        // Public
        public const int DisconnectionTimer = 60; // 1 min
        public const int MinimumToAllowReconnect = 15; // 15 sec
        public const int BufferToShowClient = 5; // Buffer between server action and client being updated of change

        // SyncVars
        [SyncVar(hook = "PlayerOneTimerHook")]
        private int playerOneTimer = DisconnectionTimer;
        /// <summary>
        /// Both timers start at DisconnectionTimer and only Update on the server decrements them;
        /// nothing here resets them, so a player who disconnects again resumes from the seconds
        /// left.
        /// </summary>
        [SyncVar(hook = "PlayerTwoTimerHook")]
        private int playerTwoTimer = DisconnectionTimer;

        // Accumulator for deciding when to update server
        private float playerOneTimerAcc;
        /// <summary>
        /// Carries fractions of a second between frames, e.g. frames of 0.4 s reach 1.2 after three
        /// frames, take one second off the timer and leave 0.2.
        /// </summary>
        private float playerTwoTimerAcc;

        // Reference to ui text setters
        private LocalizedTextSetter playerOneText;
        /// <summary>
        /// Assigned in OnStartClient and still null on a server-only instance, which the timer
        /// hooks check before refreshing.
        /// </summary>
        private LocalizedTextSetter playerTwoText;

        /// <summary>
        /// Written on the server by OnDisconnect and OnSpawn; while true, Update counts that team's
        /// timer down.
        /// </summary>
        [SyncVar(hook = "PlayerOneDisconnectedHook")]
        private bool isPlayerOneDisconnected = false;
        [SyncVar(hook = "PlayerTwoDisconnectedHook")]
        private bool isPlayerTwoDisconnected = false;

        [SingletonRef]
        private PlayFabPlayers players;
        /// <summary>
        /// Refetched in OnSpawn; Update writes the current countdown into DisconnectTimer on the
        /// disconnected team's entry every frame.
        /// </summary>
        private PlayFabPlayers.PlayerEntry playerOne;
        private PlayFabPlayers.PlayerEntry playerTwo;

        /// <summary>
        /// One map is reused for every pop-up, and ShowMessage overwrites its Dynamic entry on each
        /// call.
        /// </summary>
        private PlaceholderMap placeholderDict = new PlaceholderMap();

        [ServerCallback]
        private void OnDisconnect(NetworkConnection conn)
        {
            if (!NetworkServer.active) return;

            // A connection with no player entry is ignored, so no message is sent and no flag
            // changes.
            var player = players.GetPlayer(conn);
            if (player != null)
            {
                var team = player.PlayerObject.GetComponent<Team>().TeamIdentifier;
                // Clients get the message, using the name from the player's DisplayNames, before
                // the disconnected flag is set.
                RpcShowDisconnectionMessage(player.PlayerObject.GetComponent<DisplayNames>().Mine.Name);
                if (team == TeamID.TeamOne)
                {
                    isPlayerOneDisconnected = true;
                }
                else
                {
                    // Any team that is not TeamOne is handled as TeamTwo; the assert only checks
                    // this.
                    Assert(team == TeamID.TeamTwo);
                    isPlayerTwoDisconnected = true;
                }
            }
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            // Exceptions thrown while reading synced state are logged and swallowed, so they do
            // not propagate out of deserialization.
            try
            {
                base.OnDeserialize(reader, initialState);
            }
            catch(Exception e)
            {
                LogError("Noisy unity bug exception: %", e.ToString());
            }
        }

        [ClientRpc]
        private void RpcShowDisconnectionMessage(string playerName)
        {
            ShowMessage(disconnectMessageId, playerName);

        }

        [ClientRpc]
        private void RpcShowReconnectionMessage(string playerName)
        {
            // Don't show your own reconnect message
            if (playerName != Singletons.Get<LocalPlayer>().GetComponent<DisplayNames>().Mine.Name)
            {
                ShowMessage(reconnectMessageId, playerName);
            }
        }

        private void ShowMessage(ContentId content, string playerName)
        {
            // The lambda captures this call's playerName, so the pop-up shows the right name even
            // though the map object is shared.
            placeholderDict[PlaceholderId.Dynamic] = () => playerName;
            Singletons.Get<MessagePopUp.MessagePopUp>()
                .ShowMessage(content, placeholderDict, messageShowLength, 0.7f);
        }

        [ServerCallback]
        private void OnReconnect(GameObject player)
        {
            if (!NetworkServer.active) return;

            // If we are reconnecting we do not need to worry what team we are on
            RpcShowReconnectionMessage(player.GetComponent<DisplayNames>().Mine.Name);
            OnSpawn(player);
        }

        [ServerCallback]
        private void OnSpawn(GameObject player)
        {
            if (!NetworkServer.active) return;

            // A spawn or reconnect clears the team's disconnected flag, which stops its countdown
            // in Update while the timer keeps its value.
            var team = player.GetComponent<Team>().TeamIdentifier;
            if (team == TeamID.TeamOne)
            {
                isPlayerOneDisconnected = false;
                playerOne = players.GetPlayer(p => p.PlayerObject == player); // Need to re-fetch since the connection differs
            }
            else
            {
                Assert(team == TeamID.TeamTwo);
                isPlayerTwoDisconnected = false;
                playerTwo = players.GetPlayer(p => p.PlayerObject == player); // Need to re-fetch since the connection differs
            }
        }

        private void DestroyShipForTeam(TeamID team)
        {
            // Takes the first player whose Team matches; the asserts require that player and its
            // ship to exist before Health.Kill is called.
            var player = players.GetPlayer(p => p.PlayerObject.GetComponent<Team>().TeamIdentifier == team);
            Assert(player != null);

            var p = player.PlayerObject.GetComponent<PlayerShip>();
            Assert(p.Ship != null);
            p.Ship.GetComponent<Health>().Kill();
        }

        private void Update()
        {
            if (NetworkServer.active)
            {
                if (isPlayerOneDisconnected)
                {
                    playerOneTimerAcc += Time.deltaTime;
                    // Moves whole seconds from the accumulator to the timer; one long frame can
                    // move several, e.g. timer 1 with accumulator 2.5 runs the loop twice and
                    // gives -1.
                    while (playerOneTimerAcc >= 1)
                    {
                        playerOneTimer--;
                        playerOneTimerAcc--;
                    }
                    // Clamps that case to 0, so the synced value sent to clients is never
                    // negative.
                    if (playerOneTimer < 0) playerOneTimer = 0;
                    
                    playerOne.DisconnectTimer = playerOneTimer;

                    // Below occurs on server for both clients
                    if (playerOneTimer <= 0)
                    {
                        DestroyShipForTeam(TeamID.TeamOne);
                        // Disabling the component stops Update entirely, so neither team's timer
                        // is decremented after this.
                        enabled = false;
                    }
                }
                if (isPlayerTwoDisconnected)
                {
                    playerTwoTimerAcc += Time.deltaTime;
                    while (playerTwoTimerAcc >= 1)
                    {
                        playerTwoTimer--;
                        playerTwoTimerAcc--;
                    }
                    if (playerTwoTimer < 0) playerTwoTimer = 0;
                    
                    playerTwo.DisconnectTimer = playerTwoTimer;

                    // Below occurs on server for both clients
                    if (playerTwoTimer <= 0)
                    {
                        DestroyShipForTeam(TeamID.TeamTwo);
                        enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// In UNet a SyncVar hook replaces the automatic assignment, so the hook stores the new
        /// value itself; the text is then refreshed and its placeholder reads this field.
        /// </summary>
        private void PlayerOneTimerHook(int newTime)
        {
            playerOneTimer = newTime;
            if (playerOneText != null)
            {
                playerOneText.OnUpdateLocalization();
            }
        }

        private void PlayerTwoTimerHook(int newTime)
        {
            playerTwoTimer = newTime;
            if (playerTwoText != null)
            {
                playerTwoText.OnUpdateLocalization();
            }
        }

        /// <summary>
        /// Shows or hides TeamOne's disconnect panel; does nothing until OnStartClient has found
        /// the display, which then calls this hook again.
        /// </summary>
        private void PlayerOneDisconnectedHook(bool disconnected)
        {
            isPlayerOneDisconnected = disconnected;
            if (display != null)
            {
                var p1Ui = display.GetDisconnectUiForTeam(TeamID.TeamOne);
                p1Ui.SetActive(disconnected);
            }            
        }

        private void PlayerTwoDisconnectedHook(bool disconnected)
        {
            isPlayerTwoDisconnected = disconnected;
            if (display != null)
            {
                var p2Ui = display.GetDisconnectUiForTeam(TeamID.TeamTwo);
                p2Ui.SetActive(disconnected);
            }            
        }

        public override void OnStartClient()
        {
            // Runs on every flip event and rebinds both panels each time, so each team's text
            // stays on that team's UI after the camera flips.
            CameraFlipSetting.OnFlipSet.Event += f =>
            {
                Singletons.Depend<ProgressIndicatorDisplay>(d =>
                {
                    // Needed so that the text in the display side matches original intent,
                    // otherwise text refrences will point to the oposite players UI elements
                    display = d;

                    var p1Ui = display.GetDisconnectUiForTeam(TeamID.TeamOne);
                    playerOneText = p1Ui.GetComponent<TextWrapper>().Text.GetComponent<LocalizedTextSetter>();
                    // The placeholder is a lambda over the field, so a later timer hook only needs
                    // OnUpdateLocalization to show the new count.
                    playerOneText.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => playerOneTimer;

                    var p2Ui = display.GetDisconnectUiForTeam(TeamID.TeamTwo);
                    playerTwoText = p2Ui.GetComponent<TextWrapper>().Text.GetComponent<LocalizedTextSetter>();
                    playerTwoText.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => playerTwoTimer;

                    // Double check hooks in case of joining late
                    PlayerOneDisconnectedHook(isPlayerOneDisconnected);
                    PlayerTwoDisconnectedHook(isPlayerTwoDisconnected);
                });
            };
        }

        protected override void Awake()
        {
            base.Awake();

            // Host only for server events
            if (NetworkServer.active)
            {
                // Only the server subscribes to disconnects and registers this singleton.
                NetworkingManager.Instance.OnServerDisconnectEvent += OnDisconnect;

                // Making sure that the player spawner exists
                Singletons.Register(this);
                // The spawn and reconnect handlers are attached only once the spawner singleton is
                // available.
                Singletons.Depend<PlayerSpawner>(s =>
                {
                    spawner = s;
                    spawner.OnPlayerSpawned += OnSpawn;
                    spawner.OnPlayerReconnected += OnReconnect;
                });
            }
        }

        private void OnDestroy()
        {
            // Cleanup is skipped while the app closes; otherwise the singleton is removed only if
            // it points at this instance, and handlers are detached only from sources that still
            // exist.
            if (!App.Closing)
            {
                if (Singletons.TryGet<DisconnectionHandler>() == this)
                {
                    Singletons.Remove<DisconnectionHandler>();
                }
                if (NetworkingManager.Instance)
                {
                    NetworkingManager.Instance.OnServerDisconnectEvent -= OnDisconnect;
                }
                if (spawner)
                {
                    spawner.OnPlayerSpawned -= OnSpawn;
                    spawner.OnPlayerReconnected -= OnReconnect;
                }
            }
        }
    }
}
