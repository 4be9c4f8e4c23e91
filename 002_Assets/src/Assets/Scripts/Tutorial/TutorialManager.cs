/*
 * Tracks the current step of each running tutorial, keyed by its TutorialComponent. StartTutorial
 * numbers the component's state children, stores the step and the step count, and fires OnStarted
 * and OnStateChanged for step 0. Each AdvanceTutorial moves one step on and fires OnStateChanged.
 * It then fires OnStarted while steps remain, or OnFinished once past the last step. A finished or
 * never-started tutorial ignores further advances.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Battles;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// Runs the battle tutorials: numbers the states of a tutorial, starts it at its first state and advances it.
    /// </summary>
    public class TutorialManager : DJBehaviour, Singleton
    {
        /// <summary>
        /// Raised when a state (step) of a tutorial starts; step 0 is the start of the tutorial.
        /// </summary>
        public event Action<TutorialId, int> OnStarted;
        /// <summary>
        /// Also fires for the step one past the last, just before OnFinished.
        /// </summary>
        public event Action<TutorialId, int> OnStateChanged;
        public event Action<TutorialId> OnFinished;

        private readonly Dictionary<TutorialComponent, int> states = new Dictionary<TutorialComponent, int>();
        /// <summary>
        /// Counts stay after a tutorial finishes; restarting it overwrites them.
        /// </summary>
        private readonly Dictionary<TutorialComponent, int> stateCounts = new Dictionary<TutorialComponent, int>();

        public void StartTutorial(TutorialComponent tutorial)
        {
            // Passing true includes inactive children, so hidden states still get their number.
            TutorialStateComponent[] tutorialStates = tutorial.GetComponentsInChildren<TutorialStateComponent>(true);
            for (int i = 0; i < tutorialStates.Length; i++)
            {
                tutorialStates[i].State = i;
            }

            // Starting the same tutorial again resets it to step 0.
            states[tutorial] = 0;
            stateCounts[tutorial] = tutorialStates.Length;
            LogInfo("Tutorial % started with % states", tutorial.Tutorial, tutorialStates.Length);
            OnStarted.Fire(tutorial.Tutorial, 0);
            OnStateChanged.Fire(tutorial.Tutorial, 0);
        }

        public void AdvanceTutorial(TutorialComponent tutorial)
        {
            int state;
            if (!states.TryGetValue(tutorial, out state))
            {
                return;
            }

            states[tutorial] = ++state;
            OnStateChanged.Fire(tutorial.Tutorial, state);

            // With 3 states, the advances to 1 and 2 fire OnStarted, and the third reaches 3 and
            // finishes. With no states, the first advance finishes at once.
            if (state < stateCounts[tutorial])
            {
                OnStarted.Fire(tutorial.Tutorial, state);
            }
            else
            {
                states.Remove(tutorial);
                OnFinished.Fire(tutorial.Tutorial);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<TutorialManager>();
            }
        }
    }
}
