/*
 * Rejoins the previous match after loading when ReconnectionChecker has left DoReconnect set. It
 * loads the entities named in EntitiesToLoad, then completes its loading task and starts
 * matchmaking against the previous server.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Loading;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ScriptableValues;
using RalneVia;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Assets.Scripts.NetworkComms
{
    public class ReconnectionJoiner : DJBehaviour
    {
        /// <summary>
        /// Written by ReconnectionChecker from the pre-connect response; it must be set before
        /// Start runs with DoReconnect true.
        /// </summary>
        public static string EntitiesToLoad;

        [SerializeField] private LoadingTaskId attemptingReconnectTask;
        [SerializeField] private ScriptableGameModeArray gameModes;
        [SerializeField] private ContentId reconnectionText;

        void Start()
        {
            if (PlayFabMatchmaking.DoReconnect)
            {
                LoadingScreen.StartTimer(attemptingReconnectTask);
                ServerConnectionData prev = PlayFabMatchmaking.GetPreviousServer();
                // Looked up before the load so the callback can use it.
                GameMode mode = gameModes.FindByName(prev.GameMode);
                LogDebug("Reconnecting! GameMode: '%', IP: '%', Port: '%'", prev.GameMode, prev.IpAddress, prev.Port);
                
                // Matchmaking starts only inside the completion callback, after the entity load
                // has finished.
                Singletons.Get<EntityDB>().LoadUsedEntities(EntitiesToLoad, () =>
                {
                    Singletons.Get<LoadingScreen>().CompleteTask(attemptingReconnectTask);
                    LogDebug("entities should be loaded now! starting matchmaking!");

                    Singletons.Get<PlayFabMatchmaking>().StartMatchmaking(mode, reconnectionText, false, prev, true);
                });

               
            }
        }
    }
}
