/*
 * Holds the loading sequence until it decides whether the player may rejoin the server of their
 * previous match. Awake declines at once when there is no previous server, reconnecting is off,
 * the server was created too long ago, or its game mode does not support reconnecting. Otherwise
 * it waits for the player to load and asks that server's pre-connect endpoint. A successful answer
 * stores the entity list for ReconnectionJoiner, shows a modal with reconnect and decline choices,
 * and counts down the server's time left. Declining, timing out or a failed request clears
 * DoReconnect and completes the join task; every outcome calls Ready.
 */
using System;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Loading;
using Assets.Scripts.Metagame;
using Assets.Scripts.NetworkComms.RequestProcessors;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ScriptableValues;
using RalneVia.DJLogging;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Assets.Scripts.NetworkComms
{
    public class ReconnectionChecker : LoadingBlocker
    {
        [SerializeField] private LoadingTaskId reconnectionJoinTask;
        [SerializeField] private ScriptableGameModeArray allGameModes;
        [SerializeField] private PopupID InformationModalId;
        /// <summary>
        /// Seconds the reconnect modal stays open, set from the server's TimeLeft.
        /// </summary>
        private float timeLeft;
        private bool reconnectWindowShowing;

        private void Update()
        {
            if (reconnectWindowShowing && timeLeft > 0)
            {
                timeLeft -= Time.deltaTime;
                // On expiry the modal is hidden and the outcome is treated as a decline.
                if (timeLeft <= 0)
                {
                    Singletons.Get<PopupManager>().HidePopup(InformationModalId);
                    OnNoReconnect();
                }
            }
        }

        /// <summary>
        /// DoReconnect stays true, so ReconnectionJoiner will rejoin after loading.
        /// </summary>
        private void OnDoReconnect()
        {
            reconnectWindowShowing = false;
            Ready();
        }

        private void OnNoReconnect()
        {
            reconnectWindowShowing = false;
            // Clearing this flag stops ReconnectionJoiner from rejoining.
            PlayFabMatchmaking.DoReconnect = false;
            Singletons.Get<LoadingScreen>().CompleteTask(reconnectionJoinTask);
            Ready();
        }

        private void OnPlayerLoaded(HeliumMetagame.DataModels.Player player)
        {
            StartTimer();
            ServerConnectionData prevServer = PlayFabMatchmaking.GetPreviousServer();

            // The HTTP port is the game port plus ServerHttpPortDelta, matching how HttpServer
            // picks its port.
            string url = LogFormatter.Format("http://%:%/pre-connect", prevServer.IpAddress, prevServer.Port + HttpServer.ServerHttpPortDelta);

            PreConnectRequest request = new PreConnectRequest
            {
                PlayfabID = player.AccountInfo.PlayFabId
            };

            LogInfo("Making HTTP request for reconnect information to %", url);

            // Any failing response goes to the second callback and counts as a decline.
            JsonWebRequest.Send<PreConnectResponse>(this, url, request, (response) =>
            {
                ReconnectionJoiner.EntitiesToLoad = response.Entities;

                Singletons.Get<PopupManager>().QueuePopup(InformationModalId, popup =>
                {
                    popup.GetComponent<InformationModalConfigurer>().Configure(InformationModalConfigurer.InformationModalType.RECONNECT, new UnityAction[] { new UnityAction(OnDoReconnect), new UnityAction(OnNoReconnect) });


                });

                // Set after the popup is queued; Update only counts down while this is true.
                reconnectWindowShowing = true;
                timeLeft = response.TimeLeft;
            }, www =>
            {
                OnNoReconnect();
                LogInfo("not allowed to reconnect. HttpStatusCode: '%', text: '%', error: '%', time left: '%'", www.responseCode, www.downloadHandler.text, www.error, timeLeft);
            });
        }

        protected override void Awake()
        {
            base.Awake();

            ServerConnectionData prevServer = PlayFabMatchmaking.GetPreviousServer();
            
            if (prevServer == null || !PlayFabMatchmaking.DoReconnect)
            {
                // No server to connect to; complete the reconnect loading task
                OnNoReconnect();
                return;
            }

            // If it's been more then ~15 minutes since the server created, don't allow reconnect.
            // A game can never possibly last this long.
            double currTime = DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds;
            // currTime counts seconds since DateTime.MinValue, so TimeCreated must use the same
            // scale. For example, a server created 600 s ago passes, while one created 1200 s ago
            // is refused.
            double timeDiff = currTime - prevServer.TimeCreated;

            if (timeDiff > 1000)
            {
                OnNoReconnect();
                return;
            }


            GameMode mode = allGameModes.FindByName(prevServer.GameMode);

            // The lookup result is used directly, so the stored game mode name must exist in
            // allGameModes.
            if (!mode.SupportsReconnecting)
            {
                OnNoReconnect();
                return;
            }

            // Reconnect checking continues in OnPlayerLoaded; OnDestroy removes this subscription.
            ClientPlayerLoader.OnPlayerLoaded += OnPlayerLoaded;
        }

        void OnDestroy()
        {
            if (!App.Closing)
            {
                ClientPlayerLoader.OnPlayerLoaded -= OnPlayerLoaded;
            }
        }
    }
}
