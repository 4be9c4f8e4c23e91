/*
 * Raises the static OnLoad event when this object starts.
 */
using System;
using Assets.Scripts.Battles;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utilities
{
    public class BattleScene : DJBehaviour
    {
        /// <summary>
        /// A static event stays subscribed across scenes until each handler removes itself.
        /// </summary>
        public static event Action OnLoad;

        private void Start()
        {
            OnLoad.Fire();
        }
    }
}
