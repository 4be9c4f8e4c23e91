using System.Collections.Generic;
using AssemblyCSharp;
using Assets.Scripts.Developer.Info;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.MatchOpening;
using Assets.Scripts.NetworkComms;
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
        public const string ServerScene = "Server";
        public const string BattleLoadingScene = "BattleLoading";

        private static void StartServer()
        {
            SceneManager.BuildScenes.Clear();
            SceneManager.BuildScenes.AddRange(new[] { ServerScene, BattleScene });
            SceneManager.Contents[ServerScene] = BuildServer;
            SceneManager.Contents[BattleScene] = BuildBattle;
            SceneManager.LoadFirstScene(ServerScene);
        }

        /// <summary>The client's battle scenes.</summary>
        private static void AddBattleScenes()
        {
            SceneManager.BuildScenes.AddRange(new[] { BattleLoadingScene, BattleScene });
            SceneManager.Contents[BattleLoadingScene] = BuildBattleLoading;
            SceneManager.Contents[BattleScene] = BuildBattle;
        }

        private static void BuildServer()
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
            Add<StatsdClientManager>(app, "statsdHostname", "localhost", "statsdPort", 8125, "statsdPrefix", "helium.server", "statsdMaxUdpSize", 512);
            Add<TickMonitor>(app, "updateInterval", 1f, "reporter", Json<StatsdReportFloatInterval>("{\"reportingInterval\":1,\"statsdSuffix\":\"tps\"}"));
            Add<HttpServer>(app);

            GameObject network = NetworkManagerObject();

            GameObject playFab = Make("PlayFab");
            UnityEngine.Object.DontDestroyOnLoad(playFab);
            Add<PlayFabPlayers>(playFab);
            var authentication = Add<PlayFabPlayerAuthentication>(playFab);
            Add<BattleDataLoader>(playFab, "campaignGameMode", Asset<GameMode>("Data/GameModes/Campaign"), "authenticator", authentication,
                "localData", Option("LocalData"));
            Activate();

            var manager = network.GetComponent<NetworkingManager>();
            manager.networkPort = PlayFabServerSettings.Instance.Port;
            manager.StartHeliumServer();
            SceneManager.LoadScene(BattleScene);
        }

        /// <summary>
        /// The server's read-out of its players' statistics (one column per player, one row per statistic), which the analyzers count into.
        /// </summary>
        private static void BuildInfoStats(Transform parent)
        {
            GameObject display = Prefab("InfoStat");
            Add<TextMeshProUGUI>(Make("Name", display.transform));
            Add<TextMeshProUGUI>(Make("Value", display.transform));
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
            BattlePrefabs();
            Add<NetworkingManager>(network, "automaticBuild", Option("AutomaticBuild"), "InformationModalId", Asset<PopupID>("Data/Popups/InformationModal"),
                "autoCreatePlayer", false, "spawnPrefabs", new List<GameObject> { playerPrefab, userPrefab });
            Add<Pinger>(network, "interval", 1f, "averageSamples", 5, "startAverage", 0f);
            return network;
        }

        /// <summary>
        /// The client's way into a battle: the network manager, and the pre-connection that connects it before the battle loads.
        /// </summary>
        private static void BuildBattleLoading()
        {
            NetworkManagerObject();
            Add<ClientPreConnectionManager>(Make("PreConnection"));
            Activate();
        }
    }
}
