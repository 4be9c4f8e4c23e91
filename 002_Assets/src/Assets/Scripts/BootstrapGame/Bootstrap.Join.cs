using System;
using System.Collections.Generic;
using System.IO;
using Assets.Plugins;
using Assets.Scripts.AssetBundles;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.BattleStartup;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.MatchManagement;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.MatchOpening;
using Assets.Scripts.Loading;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.PlayFab;
using Assets.Scripts.SceneElements;
using Assets.Scripts.UI;
using Assets.Scripts.UI.NestedUIFramework;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ScriptableValues;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The way into a battle and back (U14, N2 to N7): matchmaking's cancel button on the loading screen, the reconnection offer
    /// at the start and the rejoin that follows, the battle scene's watch over the link and the opponent search, and the modals
    /// of these flows.
    /// </summary>
    public static partial class Bootstrap
    {
        private const string JoinData = "Data/Join/";

        /// <summary>
        /// The button that cancels the battle's loading, shown on the loading screen (its copy goes under it) until the players
        /// are spawned; a cancel sets the application back in the metagame.
        /// </summary>
        private static CancelConnectButton CancelButtonPrefab()
        {
            GameObject prefab = Prefab("CancelConnectButton");
            Add<RegisterLifecycleLandmark>(prefab, "state", ApplicationState.Metagame);
            var cancel = Add<CancelConnectButton>(prefab);
            Add<Image>(prefab);
            Text("Label", prefab.transform, "ButtonCancel");
            UnityEventTools.AddPersistentListener(Add<Button>(prefab).onClick, cancel.AttemptCancel);
            return cancel;
        }

        /// <summary>The information modals of the way into a battle: connection failures, the opponent search and the reconnection offer.</summary>
        private static IEnumerable<string> JoinModals()
        {
            yield return Modal(InformationModalConfigurer.InformationModalType.CANT_CONNECT_TO_GAMESERVER, "ModalCantConnect", true);
            yield return Modal(InformationModalConfigurer.InformationModalType.FAILED_TO_MATCHMAKE, "ModalFailedToMatchmake", true);
            yield return Modal(InformationModalConfigurer.InformationModalType.SUDDEN_DISCONNECT, "ModalSuddenDisconnect", true);
            yield return Modal(InformationModalConfigurer.InformationModalType.SUDDEN_SHUTDOWN, "ModalSuddenShutdown", true);
            yield return Modal(InformationModalConfigurer.InformationModalType.OPPONENT_SEARCH_TIMEOUT, "ModalOpponentSearchTimeout", true, "ButtonRetry");
            yield return Modal(InformationModalConfigurer.InformationModalType.RECONNECT, "ModalReconnect", "ButtonReconnect", "ButtonNotNow");
        }

        /// <summary>MainLoading's check for a battle to rejoin (the last server, if the player's link to it dropped), which holds the loading.</summary>
        private static void JoinMainLoading()
        {
            Add<ReconnectionChecker>(Make("ReconnectionChecker"), "taskId", Task("Reconnect"), "reconnectionJoinTask", Task("Rejoin"),
                "allGameModes", Asset<ScriptableGameModeArray>(JoinData + "GameModes"), "InformationModalId", Asset<PopupID>("Data/Popups/InformationModal"));
        }

        /// <summary>The Metagame scene's rejoin of the battle the player chose to reconnect to.</summary>
        private static void JoinMetagame()
        {
            Add<ReconnectionJoiner>(Make("ReconnectionJoiner"), "attemptingReconnectTask", Task("Rejoin"),
                "gameModes", Asset<ScriptableGameModeArray>(JoinData + "GameModes"), "reconnectionText", Content("LoadingReconnecting"));
        }

        /// <summary>
        /// The client's way into a battle: the network manager (kept only with this scene, under the battle scene that loads beside
        /// it once connected) and the pre-connection that connects it, retrying until its time-out.
        /// </summary>
        private static void BuildBattleLoading()
        {
            GameObject network = NetworkManagerObject();
            network.GetComponent<NetworkingManager>().dontDestroyOnLoad = false;
            Add<ClientPreConnectionManager>(Make("PreConnection"), "returnToMetagameProcessData", Asset<LoadingProcessData>("Data/Loading/Restart"),
                "totalTimeout", 15f, "battleScene", Scene(BattleScene));
            Activate();
        }

        /// <summary>
        /// The battle scene's part of the way in, the same in both programs: on the client, the watch over the link (the loading
        /// task completed once all players are spawned, the connection-issue icon, the return to the metagame on a dropped link),
        /// the opponent search prompt, and the landmark of the battle state; in both, the disconnection handler (a dropped player's
        /// time to come back, its messages and badge) and what keeps the client's right to rejoin while the match runs.
        /// </summary>
        private static void JoinBattleScene()
        {
            GameObject connection = Make("Connection");
            GameObject serverRoot = Make("ServerRoot", connection.transform);
            GameObject clientRoot = Make("ClientRoot", connection.transform);
            Add<ClientServerStartup>(connection, "serverRoot", serverRoot, "clientRoot", clientRoot);

            var issue = Asset<SceneElementReference>(JoinData + "ConnectionIssue");
            GameObject icon = Make("ConnectionIssue", clientRoot.transform);
            Add<Image>(icon).enabled = false;
            Add<SceneElement>(icon, "reference", issue, "clientOnly", true);
            Add<ClientConnectionManager>(clientRoot, "showErrorIconAfterTime", 3f, "connectionIssueReference", issue,
                "matchmakingTaskId", Asset<LoadingTaskId>(Home + "TaskMatchmaking"));
            Add<BattleTimeOutPrompt>(clientRoot, "timeBeforeShowingOpponentPrompt", 30f, "multiplayerGameModeId", Asset<GameMode>("Data/GameModes/Multiplayer"));
            var landmark = Add<RegisterLifecycleLandmark>(clientRoot, "state", ApplicationState.Battle);
            UnityEventTools.AddPersistentListener(Add<UnityEventOnStart>(clientRoot).OnStart, landmark.SetState);

            Add<DisconnectionHandler>(Make("Disconnection"), "messageShowLength", 4f, "disconnectMessageId", Content("BattlePlayerDisconnected"),
                "reconnectMessageId", Content("BattlePlayerReconnected"));
            Add<ClearSecretAfterGame>(Make("ClearSecretAfterGame"), "InformationModal", Asset<PopupID>("Data/Popups/InformationModal"));
        }

        /// <summary>A team's badge on the battle's HUD while its player's link is down: the seconds left to come back.</summary>
        private static GameObject DisconnectionBadge(string name, Transform parent)
        {
            GameObject badge = Make(name, parent);
            badge.SetActive(false);
            Add<TextWrapper>(badge, "text", Text("Time", badge.transform, "BattleDisconnectedTimer").GetComponent<TextMeshProUGUI>());
            return badge;
        }

        /// <summary>
        /// The server's entities: their ids and stats, and the prefabs of the players' decks from the asset bundles, served as the
        /// client's are.
        /// </summary>
        private static void ServerEntities()
        {
            string bundleServer;
            if (!CommandLineArgs.TryGet("asset_bundle_server", out bundleServer))
            {
                bundleServer = new Uri(Path.Combine(AppContext.BaseDirectory, "AssetBundles") + "/").AbsoluteUri;
            }
            GameObject assets = Make("Assets");
            Object.DontDestroyOnLoad(assets);
            Add<EntityDB>(assets);
            Add<StatRegistry>(assets, "folder", "Data/Stats");
            Add<Assets.Scripts.Metagame.PlayerEntityDecks>(assets);
            Add<AssetManager>(assets, "taskId", Task("Assets"), "realAssetBundleServerPath", bundleServer,
                "debugAssetBundleServerPath", bundleServer, "useLocalBundleServer", Option("UseLocalBundleServer"));
        }

        /// <summary>The battle scene of both programs: the battle, and the way into it.</summary>
        private static void BuildBattleScene()
        {
            JoinBattleScene();
            BuildBattle();
        }
    }
}
