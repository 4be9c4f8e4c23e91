using System.Collections.Generic;
using Assets.Scripts.UI.Tooltip;
using UnityEngine;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The roster menu: the card collection with its sorting and quick stats, the deck selector and deck slots with drag and drop, the upgrade window, and the XP popups (U3 to U6).
    /// </summary>
    public static partial class Bootstrap
    {
        private static GameObject RosterMenu()
        {
            GameObject menu = MenuPrefab("RosterMenu", "MenuRoster");
            return menu;
        }

        private static IEnumerable<GameObject> RosterPopups()
        {
            yield break;
        }

        /// <summary>The information modal's configurations that this menu's flows show.</summary>
        private static IEnumerable<string> RosterModals()
        {
            yield break;
        }

        private static void RosterScene(Transform canvas)
        {
        }

        private static IEnumerable<TooltipContent> RosterTooltips(Transform bubble)
        {
            yield break;
        }
    }
}
