/*
 * Hides the tutorial hand immediately when the player switches menu tabs away from the menu that
 * this object's tutorial stage belongs to. It subscribes to the menu loader's tab event and
 * compares the newly current menu against a configured prefab. It acts only while its listener's
 * tutorial id is the controller's current one.
 */
using UnityEngine;
using RalneVia;
using Assets.Scripts.UI.Metagame.Menus;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public partial class MetaGameHandHiderOnTabChanged : DJBehaviour
    {
        [ComponentRef]
        private MetaGameTutorialStateListener tutorialStateListener;

        [SerializeField]
        private GameObject menuPrefab;

        private MenuLoader menuLoader;
        private MetaGameTutorialController metaGameTutorialController;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Depend<MenuLoader>(loader =>
            {
                menuLoader = loader;
                menuLoader.OnChangeTab += OnChangeTabs;
            });

            Singletons.Depend<MetaGameTutorialController>(controller =>
            {
                metaGameTutorialController = controller;
            });
        }

        private void OnChangeTabs()
        {
            if (tutorialStateListener.tutorialId == metaGameTutorialController.currentTutorialId)
            {
                // The current menu's key object is compared by reference with the prefab.
                if (menuLoader.CurrentMenu.Key.gameObject != menuPrefab)
                {
                    metaGameTutorialController.HideImmediate();
                }
            }
        }
        private void OnDestroy()
        {
            menuLoader.OnChangeTab -= OnChangeTabs;
        }
    }
}
