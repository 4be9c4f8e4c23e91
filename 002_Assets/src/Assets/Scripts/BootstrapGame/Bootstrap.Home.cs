using System.Collections.Generic;
using Assets.Scripts.UI.Tooltip;
using UnityEngine;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The battle menu: the join-battle and training buttons, the crate slots, the supply and planet crates, the crate opener and reveal, and the notifications (U7 to U9, U14 to U16).
    /// </summary>
    public static partial class Bootstrap
    {
        private static GameObject HomeMenu()
        {
            GameObject menu = MenuPrefab("HomeMenu", "MenuBattle");
            return menu;
        }

        private static IEnumerable<GameObject> HomePopups()
        {
            yield break;
        }

        /// <summary>The information modal's configurations that this menu's flows show.</summary>
        private static IEnumerable<string> HomeModals()
        {
            yield break;
        }

        private static void HomeScene(Transform canvas)
        {
        }

        private static IEnumerable<TooltipContent> HomeTooltips(Transform bubble)
        {
            yield break;
        }
    }
}
