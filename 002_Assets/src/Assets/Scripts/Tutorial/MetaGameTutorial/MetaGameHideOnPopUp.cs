using UnityEngine;
using RalneVia;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public class MetaGameHideOnPopUp : DJBehaviour
    {
        [SingletonRef]
        private MetaGameHand metaGameHand;

        /// <summary>
        /// Set only when this pop up hid the hand, so closing it shows again only a hand it hid.
        /// </summary>
        private bool handWasShown;

        //This object is used to determine if the metagame hand ought to hide on pop up. This is useful because not every pop up needs the hand to hide.
        
        private void OnEnable()
        {
            if (metaGameHand != null && metaGameHand.WasVisible() && metaGameHand.WasVisible())
            {
                handWasShown = true;
                metaGameHand.HideHand();
            }
        }

        private void OnDisable()
        {
            if (metaGameHand != null && handWasShown)
            {
                // Cleared before showing so a repeated disable does not show the hand twice.
                handWasShown = false;
                metaGameHand.ShowHand();

            }
        }
    }
}
