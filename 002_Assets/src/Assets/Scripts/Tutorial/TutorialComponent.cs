using System.Collections.Generic;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// Root of a battle tutorial: its children are the tutorial's states, in order.
    /// Holds the entities the states register to refer to later.
    /// </summary>
    public class TutorialComponent : DJBehaviour
    {
        [SerializeField] private TutorialId tutorial;

        public TutorialId Tutorial { get { return tutorial; } }

        public Dictionary<TutorialRegistryId, GameObject> Registry { get; } = new Dictionary<TutorialRegistryId, GameObject>();

        private void Start()
        {
            // Waits until a TutorialManager is available. Starting renumbers the child states and
            // resets this tutorial to state 0.
            Singletons.Depend<TutorialManager>(t => t.StartTutorial(this));
        }
    }
}
