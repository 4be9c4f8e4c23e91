/*
 * Exposes a public call that goes straight to the tutorial controller singleton, switching off its
 * character manager and the controller's own object.
 */
using UnityEngine;
using RalneVia;
using Assets.Scripts.Tutorial.MetaGameTutorial;

namespace Asset.Scripts.Tutorial.MetaGameTutorial
{
    public class MetaGameTutorialForceHide : DJBehaviour
    {
        [SingletonRef]
        private MetaGameTutorialController metaController;

        public void ForceHide()
        {
            metaController.TurnOffMetaGameTutorialObjects();
        }
    }
}
