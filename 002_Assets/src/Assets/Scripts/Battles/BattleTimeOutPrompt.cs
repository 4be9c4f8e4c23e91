/*
 * In the multiplayer game mode, shows an information modal when no opponent has arrived after
 * timeBeforeShowingOpponentPrompt seconds. Start subscribes OnOpponentReady to the spawner's
 * all-players-spawned event and starts the wait. Readiness stops pending waits and hides the
 * modal, while the modal can start another wait or cancel the connection attempt.
 */
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.UI.Popup;
using RalneVia.SingletonSystem;
using RalneVia;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Battles {
	public class BattleTimeOutPrompt : DJBehaviour, Singleton {
		[SerializeField] private float timeBeforeShowingOpponentPrompt;
        [SerializeField] private GameMode multiplayerGameModeId;
        [SingletonRef] private GameModeSync gameMode;
        [SingletonRef] private PopupManager popupManager;

        private WaitForSeconds opponentPromptWait;
        protected override void Awake() {
            base.Awake();
            Singletons.Register(this);
            // The wait object is built once and reused by every coroutine.
            opponentPromptWait = new WaitForSeconds(timeBeforeShowingOpponentPrompt);
        }

        private void Start()
        {
            Singletons.Depend<PlayerSpawner>(spawner =>
            {
                spawner.OnAllPlayersSpawned.Event += OnOpponentReady;
            });
            StartCantFindOpponentPrompt();
        }

        private void OnOpponentReady()
        {
            // Stops every coroutine on this component, including any pending wait, so no modal
            // appears after players are ready.
            StopAllCoroutines();
            popupManager.HidePopup(popupManager.InformationModalId);
        }

        public void StartCantFindOpponentPrompt() {
            // Other game modes never show the prompt.
            if (gameMode.GameMode == multiplayerGameModeId)
            {
				StartCoroutine(ShowOpponentMatchMakingPrompt());
            }
        }

        private IEnumerator ShowOpponentMatchMakingPrompt() {
            yield return opponentPromptWait;
            ShowModal();
        }

        public void ShowModal() {
            popupManager.QueuePopup(popupManager.InformationModalId,
                                    modal => {
                                        var configurer =
                                            modal.GetComponent<InformationModalConfigurer>();
                                        // StartCantFindOpponentPrompt is handed to the modal, so
                                        // choosing it restarts the wait; CancelMatchMakeAttempt
                                        // asks the cancel button singleton to cancel.
                                        configurer.Configure(InformationModalConfigurer
                                                                .InformationModalType
                                                                .OPPONENT_SEARCH_TIMEOUT,
                                                             new UnityAction[] { StartCantFindOpponentPrompt },
                                                             CancelMatchMakeAttempt);
                                    });
        }

        public void CancelMatchMakeAttempt()
        {
            Singletons.Get<UI.CancelConnectButton>().AttemptCancel();
        }

        void OnDestroy()
        {
            // Skipped while the application is quitting, since App.Closing turns true in
            // OnApplicationQuit.
            if (!App.Closing)
            {
                var spawner = Singletons.TryGet<PlayerSpawner>();
                // Unity's bool check on the spawner also treats a destroyed spawner as missing.
                if (spawner)
                {
                    spawner.OnAllPlayersSpawned.Event -= OnOpponentReady;
                }
                Singletons.Remove<BattleTimeOutPrompt>();
            }
        }
    }
}
