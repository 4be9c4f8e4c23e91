/*
 * Steps the tutorial back one stage, but only while the configured tutorial id is the current
 * stage; otherwise, or before the controller is resolved, the call does nothing.
 */
using UnityEngine;
using RalneVia;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public class MetaGameRewinder : DJBehaviour
    {
        [SingletonRef]
        private MetaGameTutorialController metaController;

        [SerializeField]
        private MetaGameTutorialId tutorialId;

        public void Rewind()
        {
            if (metaController != null)
            {
                if (metaController.currentTutorialId == tutorialId)
                {
                    metaController.BackUpTutorial();
                }
            }
        }
    }
}
