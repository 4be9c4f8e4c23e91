/*
 * Enables the Button and Toggle on this object once the tutorial reaches or passes a configured
 * stage, judged on each stage broadcast by position in the controller's stage list. It only ever
 * enables them; nothing here disables them.
 */
using UnityEngine;
using RalneVia;
using UnityEngine.UI;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public class MetaGameUnlockAfterState : DJBehaviour
    {
        private MetaGameTutorialController metaGameTutorialController;

        [SerializeField]
        private MetaGameTutorialId metaTutorialIdForUnlocking;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Depend<MetaGameTutorialController>(controller =>
            {
                metaGameTutorialController = controller;
                metaGameTutorialController.OnTutorialStageSetId += CheckUnlock;
            });
        }

        private void CheckUnlock(MetaGameTutorialId id)
        {
            // With ids A, B, C and B as the unlocking stage, a broadcast of A gives 0 >= 1 and
            // leaves them alone, while C gives 2 >= 1 and unlocks them.
            if (metaGameTutorialController.GetTutorialIndex(id) >= metaGameTutorialController.GetTutorialIndex(metaTutorialIdForUnlocking))
            {
                Button button = GetComponent<Button>();
                if (button != null)
                    button.interactable = true;

                Toggle toggle = GetComponent<Toggle>();
                if (toggle != null)
                    toggle.interactable = true;
            }
        }
        private void OnDestroy()
        {
            metaGameTutorialController.OnTutorialStageSetId -= CheckUnlock;
        }
    }
}
