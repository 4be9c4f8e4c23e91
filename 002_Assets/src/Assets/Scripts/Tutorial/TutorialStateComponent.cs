/*
 * Gates the other Behaviours on its GameObject to one tutorial step. It does this on every state
 * change the tutorial manager broadcasts. When the change names the parent's tutorial and this
 * component's State, it enables them and fires both events; any other change disables them.
 * Advance asks the manager to move the parent's tutorial forward.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Tutorial
{
    public class TutorialStateComponent : DJBehaviour
    {
        [SerializeField] private EmptyEvent onStateStart;
        [SerializeField] private UnityEvent onEnableCards;

        private TutorialComponent tutorial;

        public int State { get; set; }

        private void OnStateChanged(TutorialId tutorial, int tutorialState)
        {
            if (tutorial == this.tutorial.Tutorial && tutorialState == State)
            {
                foreach (var component in GetComponents<Behaviour>())
                {
                    if (component != this)
                    {
                        component.enabled = true;
                    }
                }

                onStateStart.Invoke();
                onEnableCards.Invoke();
            }
            else
            {
                // A change for another tutorial or another step switches the siblings off, so only
                // the matching step stays live.
                foreach (var component in GetComponents<Behaviour>())
                {
                    if (component != this)
                    {
                        component.enabled = false;
                    }
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The tutorial is taken from the direct parent, so this object must sit under a
            // TutorialComponent.
            tutorial = transform.parent.GetComponent<TutorialComponent>();
            Singletons.Depend<TutorialManager>(t => t.OnStateChanged += OnStateChanged);
        }

        private void OnDestroy()
        {
            // Skipped while the app is closing, so shutdown does not go through Depend to reach
            // the manager.
            if (!App.Closing)
            {
                Singletons.Depend<TutorialManager>(t => t.OnStateChanged -= OnStateChanged);
            }
        }

        public void Advance()
        {
            Singletons.Get<TutorialManager>().AdvanceTutorial(tutorial);
        }
    }
}
