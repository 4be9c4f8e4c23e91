using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.MatchOpening;
using Assets.Scripts.Utilities.Telemetry;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The battle: the Battle scene, the same in both programs, and the network prefabs its player spawner spawns.
    /// </summary>
    public static partial class Bootstrap
    {
        private static GameObject playerPrefab;
        private static GameObject userPrefab;

        /// <summary>
        /// The network prefabs that the player spawner spawns for each player: the player (team and identity) and the user who
        /// plays it from a client (its team, the player it plays, the ping reported from the server's side).
        /// </summary>
        private static void BattlePrefabs()
        {
            if (playerPrefab != null)
            {
                return;
            }
            playerPrefab = Prefab("Player");
            Add<NetworkIdentity>(playerPrefab, "assetId", "Player");
            Add<Team>(playerPrefab);
            Add<PlayerID>(playerPrefab);

            userPrefab = Prefab("User");
            Add<NetworkIdentity>(userPrefab, "assetId", "User");
            Add<Team>(userPrefab);
            Add<PlayerReference>(userPrefab);
            Add<ReportClientPing>(userPrefab, "reporter", Json<StatsdReportFloatInterval>("{\"reportingInterval\":1,\"statsdSuffix\":\"ping\"}"),
                "pingTimeout", 10f, "pingFrequency", 1f);
        }

        /// <summary>
        /// The battle scene, the same in both programs: its network objects, and its server and client roots (each active
        /// in its own program).
        /// </summary>
        private static void BuildBattle()
        {
            GameObject match = Make("Match");
            Add<GameModeSync>(match, "gameModes", new[] { Asset<GameMode>("Data/GameModes/Multiplayer"), Asset<GameMode>("Data/GameModes/Training"),
                Asset<GameMode>("Data/GameModes/Campaign") }, "tutorialMode", Asset<GameMode>("Data/GameModes/Training"));
            Add<GameModeSyncServer>(match);
            BattlePrefabs();
            Add<PlayerSpawner>(Make("PlayerSpawner"), "campaignMode", Asset<GameMode>("Data/GameModes/Campaign"),
                "playerPrefab", playerPrefab, "userPrefab", userPrefab);

            GameObject startup = Make("ClientServerStartup");
            GameObject serverRoot = Make("ServerRoot", startup.transform);
            GameObject clientRoot = Make("ClientRoot", startup.transform);
            Add<ClientServerStartup>(startup, "serverRoot", serverRoot, "clientRoot", clientRoot);
            Activate();
        }
    }
}
