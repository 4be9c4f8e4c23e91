using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The shop menu: the item, currency, crate and daily-deal shops, gold conversion and the gold purchase modal (U10, U11).
    /// </summary>
    public static partial class Bootstrap
    {
        private static GameObject ShopMenu()
        {
            GameObject menu = MenuPrefab("ShopMenu", "MenuShop");
            return menu;
        }

        private static IEnumerable<GameObject> ShopPopups()
        {
            yield break;
        }

        /// <summary>The information modal's configurations that this menu's flows show.</summary>
        private static IEnumerable<string> ShopModals()
        {
            yield break;
        }

        private static void ShopScene(Transform canvas)
        {
        }
    }
}
