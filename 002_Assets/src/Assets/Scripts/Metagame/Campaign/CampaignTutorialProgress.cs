using Assets.Scripts.Battles;
using Assets.Scripts.Developer;
using Assets.Scripts.Utilities;
using Assets.Scripts.Metagame.Campaign.Selection;
using RalneVia;
using UnityEngine;
using Assets.Scripts.Tutorial;

using HeliumMetagame.DataModels;

using System;

using UnityEngine.Events;

namespace Assets.Scripts.Metagame.Campaign
{
    // Keeps track of progress over tutorials
    // Tutorials progress is determined by the CampaignLevel stat, which is saved/loaded in playfab
    // Tutorials progress should not be lost between games
    public class CampaignTutorialProgress : DJBehaviour, RalneVia.SingletonSystem.Singleton
    {
        // Reference for current campaign (tutorial) selected for next battle
        // Selection is based on whether number of tutorials done by player is less than a certain amount 
        // Progression can easily be modified in the editor by modifying the built-in tutorial collection
        [SerializeField] CampaignData data;

        // Number of tutorials that must be complete before being allowed to skip the remaining
        [SerializeField] int numberOfTutorialsNeededBeforeNotSkipping;

        // This should store a list of tutorials that should be accessed sequentially from 0->N
        // Progression should only be possible if they have done at least the tutorial on the next level
        // Inspect the tutorial collection scriptable object to edit the order of the tutorials
        [SerializeField] TutorialCollection tutorialCollection;

        [SerializeField] private EmptyEvent onTutorialsNotDone;
        [SerializeField] private UnityEvent onTutorialsDone;

        [SerializeField] private DeveloperOption forceTutorials;

        [NonSerialized] public bool DoneTutorials = false;

        private DInt dProgress;

        private int progressChangeEvt;

        /// <summary>
        /// This is the last index of tutorialCollection.Value, e.g. five entries give 4.
        /// </summary>
        public int MaxTutorialLevel => tutorialCollection.Value.Length - 1;

        protected override void Awake()
        {
            base.Awake();
            // Registered in Awake so other components can Get it from their Start, as
            // CampaignProgressUI does.
            Singletons.Register(this);
        }

        private void Start()
        {
            // We are not using GamePlayDataCache here because we are not in a battle scene
            // We must instead use the metagame player scriptable object 
            dProgress = ClientPlayerLoader.Player.UserReadOnlyData.CampaignLevel.Value;
            // The current value is applied once before subscribing to later changes.
            HandleProgress(dProgress.Value);
            this.progressChangeEvt = dProgress.OnChangedValue.Add(HandleProgress, this);
        }

        private void OnDestroy()
        {
            // The singleton is removed only when the application is not closing.
            if (!App.Closing)
            {
                Singletons.Remove<CampaignTutorialProgress>();
            }
            if (this.dProgress != null)
            {
                this.dProgress.OnChangedValue.Remove(this.progressChangeEvt);
            }
        }

        /// <summary>
        /// There are three bands. If progress &lt; numberOfTutorialsNeededBeforeNotSkipping, it
        /// selects tutorial index progress and fires onTutorialsNotDone only when forced. If
        /// progress &gt;= MaxTutorialLevel, it marks the tutorials done and selects a wrapped
        /// index. Otherwise it only selects index progress. The first test wins when the threshold
        /// exceeds MaxTutorialLevel. Example: threshold 3 with five tutorials: 2 falls in the first
        /// band, 3 in the last band, 4 marks done.
        /// </summary>
        private void HandleProgress(int progress)
        {
            // Progression is determined by how many tutorials have been completed by the player
            // After a certain number of tutorials, we will allow them to skip
            // Make sure not done skip if they go back to tutorials
            // Keep in mind that each tutorial also has its own skip button which saves the skipping state for new campaigns (typing /restart)
            // This will load a tutorial to the desired level (incremental) and exit out of the battle
            if (progress < numberOfTutorialsNeededBeforeNotSkipping)
            {
                DoneTutorials = false;
                data.Set(progress);

                if (this.forceTutorials.Value)
                {
                    this.onTutorialsNotDone.Invoke();
                }
            }


            else if (progress >= this.MaxTutorialLevel)
            {
                DoneTutorials = true;
                // The modulo keeps the index inside Tutorials. With five tutorials, progress 7
                // selects index 2.
                data.Set(progress % tutorialCollection.Tutorials.Length);
                onTutorialsDone.Invoke();
            }
            else
            {
                DoneTutorials = false;
                data.Set(progress);
            }
        }
    }
}
