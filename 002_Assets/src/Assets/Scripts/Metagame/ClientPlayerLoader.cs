/*
 * Loads the signed-in player's metagame data and blocks loading until it arrives. Once
 * VersionManager is ready, it calls the getPlayerData cloud script and stores the result in the
 * static Player. It then hands the player to PlayerLoader, fires the static OnPlayerLoaded,
 * releases the loading block and records timing. On failure it only logs, so loading stays blocked
 * and the event never fires. OnDestroy resets both statics.
 */
using Assets.Scripts.Loading;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.Utilities;
using PlayFab;

using RalneVia;
using RalneVia.Utils;

using HeliumMetagame.DataModels;

using System.Linq;


namespace Assets.Scripts.Metagame
{
    // A special PlayerLoader that exchanges data from local to playfab memory
    public class ClientPlayerLoader : LoadingBlocker
    {
        public static Player Player { get; private set; }

        [ComponentRef] PlayerLoader loader;
        [SingletonRef] PlayerLogin login;
        [SingletonRef] VersionedCloudScript versionedCloudScript;

        private VersionManager versionManager;

        private void Start()
        {
            Singletons.Depend<VersionManager>(manager =>
            {
                this.versionManager = manager;
                versionManager.OnReady.Event += OnVersionLoaded;
            });
        }

        private void OnDestroy()
        {
            Player = null;
            // A new OneTimeEvent drops old subscribers and the fired state, so a later instance
            // can fire it again.
            OnPlayerLoaded = new OneTimeEvent<Player>();
        }

        private void OnVersionLoaded()
        {
            StartTimer();
            float startTime = UnityEngine.Time.time;

            Singletons.Get<BIManager>().RecordGameInitStepStart("PlayerDataLoad");

            // necessary for initializing new user
            bool isNewlyCreated = Singletons.Get<PlayerLogin>().NewlyCreated;

            global::PlayFab.ClientModels.ExecuteCloudScriptRequest request = new global::PlayFab.ClientModels.ExecuteCloudScriptRequest()
            {
                FunctionName = "getPlayerData",
                GeneratePlayStreamEvent = UnityEngine.Debug.isDebugBuild,
                FunctionParameter = new { isNewlyCreated },
            };
            versionedCloudScript.ExecuteCloudScript<Player>(request,
                (global::PlayFab.ClientModels.ExecuteCloudScriptResult result) =>
                {
                    LogDebug("Loading player '%' from playfab: %", login.PlayfabID, result.Logs.Select(l => l.Message).StringSeparate(", "));
                    // Player is set before the event fires, so handlers reading
                    // ClientPlayerLoader.Player see the loaded data.
                    Player = (Player)result.FunctionResult;
                    loader.LoadPlayer(Player);
                    // Done! free to load any other playfab-dependent data
                    OnPlayerLoaded.Fire(Player);
                    Ready();

                    // Elapsed time is measured from startTime, taken before the request was sent.
                    Singletons.Get<BIManager>().RecordLoadingTime("PlayerDataLoad", UnityEngine.Time.time - startTime);
                    Singletons.Get<BIManager>().RecordGameInitStepEnd("PlayerDataLoad");
                },
                (PlayFabError error) => { LogError("Error getting player data! %", error); }
            );
        }

        public static OneTimeEvent<Player> OnPlayerLoaded = new OneTimeEvent<Player>();
    }
}
