/*
 * Drives the meta game tutorial as an ordered list of stage ids, decides whether the player should
 * see it, and stores progress in PlayFab user data. Start reads the campaign level; a level below
 * the minimum or at the completion level, or the forceTutorials developer option being off, marks
 * the tutorial complete and switches the tutorial objects off. Otherwise it fetches a completion
 * flag, then a saved stage index, and announces the chosen stage through OnTutorialStageSetId so
 * listeners can place the hand. AdvanceTutorial and BackUpTutorial move tutorialIndex, save it and
 * announce the new stage. Passing the last stage records completion and deactivates the objects.
 */
using System.Collections.Generic;
using UnityEngine;
using RalneVia;
using RalneVia.SingletonSystem;
using PlayFab;
using PlayFab.ClientModels;
using Assets.Scripts.Utilities;
using RalneVia.Utils;
using Assets.Scripts.Developer;
using Assets.Scripts.Metagame;
using HeliumMetagame.DataModels;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public class MetaGameTutorialController : DJBehaviour, Singleton
    {
        /// <summary>
        /// User data key holding the saved stage index as a decimal string.
        /// </summary>
        private const string META_GAME_PROGRESS_KEY = "MetaGameProgress";
        /// <summary>
        /// User data key whose presence alone marks the tutorial as done; its stored value is not
        /// read.
        /// </summary>
        private const string META_GAME_TUTORIAL_COMPLETED_KEY = "MetaGameCompleted";

        private const string BIAnalyticsKey = "MetagameTutorial";
        /// <summary>
        /// Players whose campaign level is below this never see the tutorial and are treated as
        /// having completed it.
        /// </summary>
        [SerializeField]
        private int minimumCompletionLevelBeforeShowing = 1;
        [SerializeField]
        [Space]
        [Header("Tutorial Objects")]
        private TutorialCharacterManager tutorialCharacterManager;
        [SerializeField]
        [Space]
        [Header("TutorialIds")]
        private MetaGameTutorialId[] tutorialIds;

        [SerializeField]
        [Space]
        [Header("Testing")]
        private bool forceMetaGameTutorial;
        /// <summary>
        /// Players at or above this campaign level are also treated as complete.
        /// </summary>
        [SerializeField]
        private int tutorialCompletionLevel = 4;
        [SerializeField]
        private bool forceComplete;

        [HideInInspector]
        public MetaGameTutorialId currentTutorialId;
        /// <summary>
        /// Zero-based position in tutorialIds; it can equal tutorialIds.Length once the last stage
        /// is passed.
        /// </summary>
        private int tutorialIndex;

        [ComponentRef]
        private MetaGameHand metaGameHand;
        public System.Action<string> OnTutorialStageSetString;
        public System.Action<MetaGameTutorialId> OnTutorialStageSetId;

        private DInt dProgress;
        [HideInInspector]
        public bool CompletedTutorials;
        /// <summary>
        /// Fired whenever CompletedTutorials is set, so lock and unlock components can re-evaluate.
        /// </summary>
        public System.Action CompletedTutorialCheck;

        /// <summary>
        /// Stage index from which PassedMinimumForCardUpgradeFunctionality becomes true.
        /// </summary>
        [SerializeField]
        private int tutorialToUnlockCardFunctionality;
        [HideInInspector]
        public bool PassedMinimumForCardUpgradeFunctionality;

        [SerializeField]
        private DeveloperOption forceTutorials;

        [SingletonRef]
        private BIManager biManager;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
        }

        private void Start()
        {
            // The campaign level is read from the player data already loaded by
            // ClientPlayerLoader.
            dProgress = ClientPlayerLoader.Player.UserReadOnlyData.CampaignLevel.Value;

            if (dProgress.Value < minimumCompletionLevelBeforeShowing)
            {
                CompletedTutorials = true;
                CompletedTutorialCheck.Fire();

                PassedMinimumForCardUpgradeFunctionality = true;
                TurnOffMetaGameTutorialObjects();
                return;
            }
            CheckIfShoulDoMetaGameTutorial();
        }

        /// <summary>
        /// Returns the position of id in tutorialIds, or tutorialIds.Length when id is absent,
        /// because the counter then runs off the end. With ids A, B, C, asking for B gives 1 and an
        /// unknown id gives 3.
        /// </summary>
        public int GetTutorialIndex(MetaGameTutorialId id)
        {
            int counter = 0;
            foreach (MetaGameTutorialId tutId in tutorialIds)
            {
                if (id == tutId)
                    break;

                counter++;
            }

            return counter;
        }

        private void CheckIfShoulDoMetaGameTutorial()
        {
            // Marks the tutorial complete without any network call when the level has reached
            // tutorialCompletionLevel or the forceTutorials developer option is off.
            if (dProgress.Value >= tutorialCompletionLevel || !forceTutorials.Value)
            {
                CompletedTutorials = true;
                CompletedTutorialCheck.Fire();

                PassedMinimumForCardUpgradeFunctionality = true;
                TurnOffMetaGameTutorialObjects();
                return;
            }

            if (!forceMetaGameTutorial)
            {
                //Check if completed Meta Game tutorial
                GetUserDataRequest getProgressRequest = new GetUserDataRequest()
                {
                    Keys = new List<string> { META_GAME_TUTORIAL_COMPLETED_KEY }
                };

                // A failed request resolves as complete, so the tutorial is switched off for this
                // session.
                PlayFabClientAPI.GetUserData(getProgressRequest, (results) =>
                {
                    // forceComplete treats the player as done whatever the stored data says.
                    if ((results.Data.ContainsKey(META_GAME_TUTORIAL_COMPLETED_KEY)) || forceComplete)
                    {
                        //Completed
                        ResolveCompletedCheck(true);
                    }
                    else
                    {
                        //Need to get their save location, or start from beginning of tutorial
                        ResolveCompletedCheck(false);
                    }
                }, error => { ResolveCompletedCheck(true); });
            }
            else
            {
                // The forced path skips the saved data and starts from the in-memory
                // tutorialIndex, which is 0 unless something has already moved it.
                PassedMinimumForCardUpgradeFunctionality = false;
                CompletedTutorials = false;
                CompletedTutorialCheck.Fire();
                StartTutorialAtStage(tutorialIndex);
            }

        }

        /// <summary>
        /// Public, so the completion result can also be applied from outside. An incomplete result
        /// goes on to load the saved stage; a complete one switches the objects off.
        /// </summary>
        public void ResolveCompletedCheck(bool complete)
        {
            CompletedTutorials = complete;
            CompletedTutorialCheck.Fire();

            if (!CompletedTutorials)
                GetMetaGameTutorialProgress();
            else
            {
                PassedMinimumForCardUpgradeFunctionality = true;
                TurnOffMetaGameTutorialObjects();
            }
        }

        private void GetMetaGameTutorialProgress()
        {
            GetUserDataRequest getProgressRequest = new GetUserDataRequest()
            {
                Keys = new List<string> { META_GAME_PROGRESS_KEY }
            };
            PlayFabClientAPI.GetUserData(getProgressRequest, (results) =>
            {
                if (results.Data.ContainsKey(META_GAME_PROGRESS_KEY))
                {
                    string tutStageString = results.Data[META_GAME_PROGRESS_KEY].Value;
                    // A value that fails to parse leaves tutorialIndex at 0, so the tutorial
                    // restarts from the first stage.
                    int.TryParse(tutStageString, out tutorialIndex);

                    // An index at or past the end is what AdvanceTutorial saves after the last
                    // stage, so loading it finishes the tutorial instead of indexing out of range.
                    if (tutorialIndex >= tutorialIds.Length)
                        FinishTutorial();
                    else
                        StartTutorialAtStage(tutorialIndex);
                }
                else
                {
                    tutorialIndex = 0;
                    StartTutorialAtStage(tutorialIndex);
                }
            },
            error => { ResolveCompletedCheck(true); });
        }

        private void StartTutorialAtStage(int stage)
        {
            // Set before the bounds check so a finishing stage still unlocks card upgrades; this
            // method only raises the flag and never lowers it.
            if (stage >= tutorialToUnlockCardFunctionality)
                PassedMinimumForCardUpgradeFunctionality = true;

            if (stage >= tutorialIds.Length)
            {
                FinishTutorial();
                return;
            }
            // Analytics record a start only for stage 0. Resuming from a saved later stage records
            // nothing, and stepping back to stage 0 records it again.
            if (stage == 0)
            {
                biManager.RecordTutorialStart(BIAnalyticsKey);
            }
            currentTutorialId = tutorialIds[stage];
            // Listeners compare this id with their own to decide whether to show the hand.
            OnTutorialStageSetId.Fire(currentTutorialId);
        }

        private void WriteProgress()
        {
            // No callbacks are passed, so the caller continues without waiting for the save to
            // finish.
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
            {
                Permission = UserDataPermission.Public,
                Data = new Dictionary<string, string> { { META_GAME_PROGRESS_KEY, tutorialIndex.ToString() } }
            }, null, null);
        }

        private void WriteCompletion()
        {
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest
            {
                Permission = UserDataPermission.Public,
                Data = new Dictionary<string, string> { { META_GAME_TUTORIAL_COMPLETED_KEY, "true" } }
            }, null, null);
        }

        /// <summary>
        /// Hides the hand, then saves the incremented index before checking the end. With three
        /// ids, advancing from stage 2 saves "3" and finishes, and a later load of "3" finishes
        /// again rather than starting a stage.
        /// </summary>
        public void AdvanceTutorial()
        {
            HideHand();

            tutorialIndex++;
            WriteProgress();

            if (tutorialIndex >= tutorialIds.Length)
            {
                FinishTutorial();
                return;
            }

            StartTutorialAtStage(tutorialIndex);
        }
        
        public void BackUpTutorial()
        {
            HideHand();
            tutorialIndex--;

            // Clamped so that backing up from the first stage replays stage 0.
            if (tutorialIndex < 0)
                tutorialIndex = 0;

            WriteProgress();

            StartTutorialAtStage(tutorialIndex);
        }

        /// <summary>
        /// Sets the flag and notifies listeners before deactivating this object, then stores the
        /// completion key and records the analytics event.
        /// </summary>
        private void FinishTutorial()
        {
            CompletedTutorials = true;
            CompletedTutorialCheck.Fire();
            TurnOffMetaGameTutorialObjects();
            WriteCompletion();
            biManager.RecordTutorialComplete(BIAnalyticsKey);
        }

        //Used by metagame intro card so that Meta Game hand can rebroadcast to itself, so it can get into the correct position
        public void ForceRebroadcast()
        {
            // Re-sends the current id without changing stage, so listeners for that id run their
            // show logic again.
            OnTutorialStageSetId.Fire(currentTutorialId);
        }

        /// <summary>
        /// Deactivates both the character manager and this controller's own object.
        /// </summary>
        public void TurnOffMetaGameTutorialObjects()
        {
            tutorialCharacterManager.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }


        #region Hand methods
        /// <summary>
        /// Thin forwards to the hand component, so listeners only need a reference to the
        /// controller.
        /// </summary>
        public void HideHand() { metaGameHand.HideHand(); }
        public void HideImmediate() { metaGameHand.HideImmediate(); }
        public void ShowHand() { metaGameHand.ShowHand(); }
        public void ShowHand(Vector3 pos) { metaGameHand.ShowHand(pos); }
        public void RotateHand(float angle) { metaGameHand.RotateHand(angle); }
        public void FaceHand(ScreenSide side) { metaGameHand.FlipHand(side); }

        #endregion


        #region Deregister and Destroy
        private void OnDestroy()
        {
            // Skips deregistration while the app is closing.
            if (Battles.App.Closing) return;
            Singletons.Remove<MetaGameTutorialController>();
        }
        #endregion
    }
}
