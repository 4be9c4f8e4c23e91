using Firebase;
using Firebase.Messaging;
using RalneVia;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

using UnityEngine;

namespace Assets.Scripts.PlayService
{
    public partial class HeliumGameServices : DJBehaviour
    {

        [SerializeField] private bool inTestMode = true;
        [SerializeField] private GameObject loggedInObject = null;
        [SerializeField] private GameObject notLoggedInObject = null;



        // Start is called before the first frame update
        void Start()
        {


            /*****
            Config the additional OAuth scopes requested at sign-in.
            */
            PlayGamesClientConfiguration clientConfiguration = new PlayGamesClientConfiguration.Builder()
                .AddOauthScope("profile")
                .RequestServerAuthCode(false)
                .Build();

            // InitializeInstance and Activate must both run before Social.localUser.Authenticate,
            // because Activate puts Play Games behind the Social API.
            PlayGamesPlatform.InitializeInstance(clientConfiguration);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();


            /*
             * Authenticate the local user and access game services
             * see Google support for adding additional scopes and app data when logging in: https://developers.google.com/games/services/common/concepts/leaderboards
             */
            Social.localUser.Authenticate((bool success) =>
            {
                // Each result only toggles a test object. When inTestMode is set, both objects
                // must be assigned in the inspector.
                if (success) OnSuccessLogin();
                else OnFailLogin();
            });


        }

        private void OnSuccessLogin()
        {
            if (inTestMode) loggedInObject.SetActive(true);
        }

        private void OnFailLogin()
        {
            if (inTestMode) notLoggedInObject.SetActive(true);
        }
    }
}
