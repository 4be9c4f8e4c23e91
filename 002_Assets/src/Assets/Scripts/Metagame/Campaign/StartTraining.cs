/*
 * Starts a training battle. It selects the last tutorial in the collection, at index Length - 1,
 * in CampaignData, then joins through the JoinBattle on the same object.
 */
using RalneVia;
using UnityEngine;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Metagame.Campaign.Selection;

namespace AssemblyCSharp
{
    public class StartTraining : DJBehaviour
    {
        [SerializeField] TutorialCollection tutorialCollection;

        [ComponentRef] JoinBattle battleJoiner;

        public void Train()
        {
            Singletons.Get<CampaignData>().Set(tutorialCollection.Tutorials.Length - 1);
            battleJoiner.Join();
        }
    }
}
