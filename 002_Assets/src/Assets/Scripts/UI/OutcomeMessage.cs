/*
 * Registers a battle outcome banner as a singleton. ShowOutcome picks draw, win or loss text by
 * comparing the winning team with the local player's Team, then raises the animator's show flag,
 * and HideOutcome lowers that flag again.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using RalneVia.SingletonSystem;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class OutcomeMessage : DJBehaviour, Singleton
    {
        [SerializeField] private LocalizedTextSetter textSetter;
        [SerializeField] private ContentId winContentId;
        [SerializeField] private ContentId lossContentId;
        [SerializeField] private ContentId drawContentId;
        public Animator outComeAnimator;
        
        protected override void Awake()
        {
            base.Awake();
            Singletons.Register<OutcomeMessage>(this);
        }

        void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<OutcomeMessage>();
            }
        }
        
        /// <summary>
        /// TeamID.None means a draw; any other winner counts as a win only when it equals the local
        /// player's team identifier. This needs a LocalPlayer singleton that carries a Team
        /// component.
        /// </summary>
        public void ShowOutcome(TeamID winner)
        {
            textSetter.gameObject.SetActive(true);
            if (winner == TeamID.None)
            {
                textSetter.ContentId = drawContentId;
            }
            else
            {
                var teamIndex = Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier ;
                textSetter.ContentId =  teamIndex == winner ? winContentId : lossContentId;
            }
            outComeAnimator.SetBool("show", true);
        }

        public void HideOutcome()
        {
            // Only the animator flag is cleared; the text object stays active.
            outComeAnimator.SetBool("show", false);
        }
    }
}
