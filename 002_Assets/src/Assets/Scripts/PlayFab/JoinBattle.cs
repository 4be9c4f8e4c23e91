/*
 * Button component that starts PlayFab matchmaking for a configured game mode. While enabled, it
 * listens for matchmaking to start and then disables its own Button, if it has one. Join may swap
 * the mode for the training mode before starting.
 */
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Developer;
using Assets.Scripts.Metagame.Campaign;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.PlayFab {
    public class JoinBattle : DJBehaviour {
        [SerializeField] private GameMode mode;
        [SerializeField] private GameMode trainingMode;
        [SerializeField] private PopupID informationModalId;
        [SerializeField] private bool showCancelButton;
        [SerializeField] private bool instantLoadingScreen;
        [SerializeField] private DeveloperOption forceTutorials;
        private PlayFabMatchmaking matchmaking;
        private bool started;

        [SingletonRef] private CampaignTutorialProgress tutorialProgress;

        private void Start() {
            // Join also calls Start, so this flag limits its body to one run.
            if (started) {
                return;
            }

            started = true;
        }

        private void OnEnable() {
            Singletons.Depend<PlayFabMatchmaking>(p => {
                matchmaking = p;
                matchmaking.OnStartMatchmaking += OnMatchmaking;
            });
        }

        private void OnDisable() {
            // Unity's null check skips the unsubscribe when the singleton was never delivered or
            // has been destroyed.
            if (matchmaking) {
                matchmaking.OnStartMatchmaking -= OnMatchmaking;
            }
        }

        private void OnMatchmaking() {
            var button = GetComponent<Button>();
            if (button) {
                button.interactable = false;
            }
        }

        public void SetMode(GameMode newMode) {
            mode = newMode;
        }

        public void Join() {
            Start();

            //Training mode starting logic:
            if (tutorialProgress != null && !tutorialProgress.DoneTutorials && trainingMode != null &&
                forceTutorials != null && forceTutorials.Value) {
                mode = trainingMode;
            }

            LogDebug("Starting matchmaking! GameMode: '%'", mode.name);
            Singletons.Get<PlayFabMatchmaking>()
                .StartMatchmaking(mode, mode.LoadingMessageId, showCancelButton, null, instantLoadingScreen);
        }
    }
}
