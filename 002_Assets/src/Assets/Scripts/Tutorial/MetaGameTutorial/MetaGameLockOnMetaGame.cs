/*
 * Keeps the Button and Toggle on this object non-interactable until the meta game tutorial is
 * complete. Once the controller singleton is available, it applies the current completion flag and
 * then re-applies it every time the controller announces a completion check.
 */
using UnityEngine;
using RalneVia;
using UnityEngine.UI;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public class MetaGameLockOnMetaGame : DJBehaviour
    {
        private MetaGameTutorialController metaGameTutorialController;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Depend<MetaGameTutorialController>(controller =>
            {
                metaGameTutorialController = controller;
                // Applied before subscribing, so a completion check that fired before this object
                // resolved the controller is still reflected.
                DetermineInteractable();
                metaGameTutorialController.CompletedTutorialCheck += DetermineInteractable;
            });
        }

        private void DetermineInteractable()
        {
            if (metaGameTutorialController.CompletedTutorials)
            {
                Unlock();
            }
            else
                Lock();
        }

        /// <summary>
        /// Either component may be absent, and each is handled on its own.
        /// </summary>
        private void Lock()
        {
            Button button = GetComponent<Button>();

            if (button != null)
                button.interactable = false;

            Toggle toggle = GetComponent<Toggle>();

            if (toggle != null)
                toggle.interactable = false;
        }

        private void Unlock()
        {
            Button button = GetComponent<Button>();

            if (button != null)
                button.interactable = true;

            Toggle toggle = GetComponent<Toggle>();

            if (toggle != null)
                toggle.interactable = true;
        }
        private void OnDestroy()
        {
            metaGameTutorialController.CompletedTutorialCheck -= DetermineInteractable;
        }
    }
}
