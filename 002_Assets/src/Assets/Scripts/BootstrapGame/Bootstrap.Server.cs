using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Assets.Scripts.Developer;
using Assets.Scripts.Developer.Info;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Players.Ai;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.MatchOpening;
using Assets.Scripts.Metagame;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.NetworkComms.RequestProcessors;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Telemetry;
using GameAnalyticsSDK;
using PL;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The dedicated battle server: the same game started with -batchmode. Its first scene holds what lives as long as the
    /// server (the network manager, which starts the UNet server on the port the PlayFab host gives, the operations HTTP
    /// server, the log and statsd reporters, BI in server mode, the players' authentication and battle data); then the battle
    /// scene loads, whose network objects the server spawns. The client loads the same battle scene once it connects.
    /// </summary>
    public static partial class Bootstrap
    {
        /// <summary>
        /// The names of the scenes that the scene builders below are stored under.
        /// </summary>
        public const string ServerScene = "Server";
        public const string BattleLoadingScene = "BattleLoading";

        private static void StartServer()
        {
            // The server builds only its own scene and the battle scene. Each scene's contents
            // come from the builder stored for it.
            SceneManager.BuildScenes.Clear();
            SceneManager.BuildScenes.AddRange(new[] { ServerScene, BattleScene });
            SceneManager.Contents[ServerScene] = BuildServer;
            SceneManager.Contents[BattleScene] = BuildBattleScene;
            SceneManager.LoadFirstScene(ServerScene);
        }

        /// <summary>The client's battle scenes.</summary>
        private static void AddBattleScenes()
        {
            SceneManager.BuildScenes.AddRange(new[] { BattleLoadingScene, BattleScene });
            SceneManager.Contents[BattleLoadingScene] = BuildBattleLoading;
            SceneManager.Contents[BattleScene] = BuildBattleScene;
        }

        /// <summary>
        /// The server scene, loaded at the start and again for each match after the first: what lives as long as the server is made
        /// once; the match's network manager, operations API and players' authentication and battle data are made anew each time,
        /// the server is recycled (a recycle follows the end of the network manager: at the match's end, or once its last player
        /// cancelled), then starts its network and loads the battle beside.
        /// </summary>
        private static void BuildServer()
        {
            // The App object outlives scene loads. If it still exists, this load is a recycle
            // after an earlier match.
            bool recycled = GameObject.Find("App") != null;
            if (!recycled)
            {
                GameObject app = Make("App");
                UnityEngine.Object.DontDestroyOnLoad(app);
                Add<App>(app);
                Add<ApplicationLifeCycle>(app);
                Add<BIManager>(app, "serverMode", true);
                Add<ServerBI>(app);
                Add<PrologErrorAnalytics>(app, "minimumSeverity", GAErrorSeverity.Error);
                BuildInfoStats(app.transform);
                Add<LogstashAppenderComponent>(app);
                // Statistics go to a local statsd listener, in UDP packets of at most 512 bytes.
                Add<StatsdClientManager>(app, "statsdHostname", "localhost", "statsdPort", 8125, "statsdPrefix", "helium.server", "statsdMaxUdpSize", 512);
                Add<TickMonitor>(app, "updateInterval", 1f, "reporter", Json<StatsdReportFloatInterval>("{\"reportingInterval\":1,\"statsdSuffix\":\"tps\"}"));
                Add<PlayFabDataSourceSetter>(app, "prodSourceToUse", Asset<PlayFabDataSource>("Data/PlayFab/Prod"),
                    "debugSourceToUse", Asset<PlayFabDataSource>("Data/PlayFab/Debug"), "useProdInDebug", Option("UseProdInDebug"));
                ServerEntities();
            }

            // These objects are not kept across loads, so they are made anew for each match.
            GameObject operations = Make("Operations");
            Add<HttpServer>(operations);
            Add<StatusProcessor>(operations);
            Add<PreConnectProcessor>(operations);
            Add<AddAiProcessor>(operations);
            Add<IncomingPlayerProcessor>(operations, "playerConnectionTimeout", 15f);

            GameObject network = NetworkManagerObject();
            // The manager dies when the server scene reloads, and its destruction starts the
            // recycle.
            network.GetComponent<NetworkingManager>().dontDestroyOnLoad = false;
            Add<CancelHandler>(network);
            OnDestroyEvent.QuickAdd(network, () =>
            {
                if (!App.Closing)
                {
                    // The coroutine runs on App, because the network object is already being
                    // destroyed.
                    GameObject.Find("App").GetComponent<App>().StartCoroutine(RecycleOnceLeft());
                }
            });

            GameObject playFab = Make("PlayFab");
            Add<PlayerLoader>(playFab, "localData", Option("LocalData"));
            Add<ServerPlayerLoader>(playFab);
            Add<PlayFabPlayers>(playFab);
            var authentication = Add<PlayFabPlayerAuthentication>(playFab);
            Add<BattleDataLoader>(playFab, "aiDefinition", Asset<ScriptedAiDefinition>(JoinData + "ScriptedAi"), "campaignGameMode", Asset<GameMode>("Data/GameModes/Campaign"), "authenticator", authentication,
                "localData", Option("LocalData"), "gameStatsJson", Asset<TextAsset>(JoinData + "GameStats"));
            // Runs only after every component of this load has been added.
            Activate();

            var manager = network.GetComponent<NetworkingManager>();
            // The port must be set before the server starts.
            manager.networkPort = PlayFabServerSettings.Instance.Port;
            if (recycled)
            {
                // The UNet server is static. The previous match's server is stopped before it is
                // started again.
                manager.StopServer();
                ServerLifeCycle.Recycle();
            }
            manager.StartHeliumServer();
            // The battle scene is loaded beside the server scene, not in place of it.
            SceneManager.LoadScene(BattleScene, LoadSceneMode.Additive);
        }

        /// <summary>The next match's server, once this match's players have left it (after their end screen).</summary>
        private static IEnumerator RecycleOnceLeft()
        {
            // Waits frame by frame until every connection slot is empty.
            while (NetworkServer.connections.Any(connection => connection != null))
            {
                yield return null;
            }
            // A single-mode load drops everything not kept across loads, and BuildServer runs
            // again.
            SceneManager.LoadScene(ServerScene);
        }

        /// <summary>
        /// The server's read-out of its players' statistics (one column per player, one row per statistic), which the analyzers count into.
        /// </summary>
        private static void BuildInfoStats(Transform parent)
        {
            GameObject display = Prefab("InfoStat");
            Add<TextMeshProUGUI>(Make("Name", display.transform));
            Add<TextMeshProUGUI>(Make("Value", display.transform));
            // The Find calls must match the child names made just above.
            Add<InfoStatDisplay>(display, "nameDisplay", display.transform.Find("Name").GetComponent<TextMeshProUGUI>(),
                "valueDisplay", display.transform.Find("Value").GetComponent<TextMeshProUGUI>());
            Add<InfoStats>(Make("InfoStats", parent), "displayPrefab", display.GetComponent<InfoStatDisplay>(), "playerColumnPrefab", Prefab("InfoStatColumn"));
        }

        /// <summary>
        /// The network manager of both programs (UNet keeps it across scenes) with its pinger.
        /// </summary>
        private static GameObject NetworkManagerObject()
        {
            GameObject network = Make("NetworkingManager");
            // Runs before the spawn list is built, because that list reads playerPrefab and
            // userPrefab.
            BattlePrefabs();
            // With autoCreatePlayer off, UNet does not create a player object when a client
            // connects.
            Add<NetworkingManager>(network, "automaticBuild", Option("AutomaticBuild"), "InformationModalId", Asset<PopupID>("Data/Popups/InformationModal"),
                "autoCreatePlayer", false, "spawnPrefabs", new List<GameObject> { playerPrefab, userPrefab });
            // Pings every second and averages the last 5 samples, starting from 0.
            Add<Pinger>(network, "interval", 1f, "averageSamples", 5, "startAverage", 0f);
            return network;
        }
    }
}
