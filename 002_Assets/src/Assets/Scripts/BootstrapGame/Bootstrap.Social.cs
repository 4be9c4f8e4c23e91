using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.BootstrapGame
{
    /// <summary>
    /// The leaderboard menu with its tabs, and the player profile (U12, U13).
    /// </summary>
    public static partial class Bootstrap
    {
        private static GameObject SocialMenu()
        {
            GameObject menu = MenuPrefab("SocialMenu", "MenuLeaderboard");
            return menu;
        }

        private static IEnumerable<GameObject> SocialPopups()
        {
            yield break;
        }

        /// <summary>The information modal's configurations that this menu's flows show.</summary>
        private static IEnumerable<string> SocialModals()
        {
            yield break;
        }

        private static void SocialScene(Transform canvas)
        {
        }
    }
}
