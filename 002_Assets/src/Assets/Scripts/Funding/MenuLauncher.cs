/*
 * Opens menus through the MenuLoader singleton and reports the GameObject of each shown menu
 * through OnMenuLoaded.
 */
using Assets.Scripts.UI.Metagame.Menus;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Funding
{
    public partial class MenuLauncher : DJBehaviour
    {
        [SerializeField] private GameObject menuPrefab;

        public event System.Action<GameObject, bool> OnMenuLoaded;

        public void LaunchMenu()
        {
            LaunchMenu(menuPrefab);
        }

        public void LaunchMenu(GameObject menu)
        {
            GameObject objectReference = null;
            Singletons.Depend<MenuLoader>(loader =>
            {
                // Compared before ShowMenu changes CurrentMenu; animate is false when the
                // requested prefab is already the current menu.
                bool animate = loader.CurrentMenu.Key.gameObject != menu;

                loader.ShowMenu(menu);

                objectReference = loader.CurrentMenu.Value.gameObject;
                OnMenuLoaded.Fire(objectReference, animate);
            });

            
        }
    }
}
