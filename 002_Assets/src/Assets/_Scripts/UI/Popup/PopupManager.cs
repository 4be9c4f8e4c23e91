/*
 * Nests a value type inside the popup singleton that pairs a popup identifier with a callback
 * taking a GameObject.
 */
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using System;

namespace Assets.Scripts.UI.Popup
{
    public partial class PopupManager : DJBehaviour, Singleton
    {
        public partial struct PopupData
        {
            public PopupID PopupID;
            public Action<GameObject> Callback;

            /// <summary>
            /// Stores both arguments unchanged; a default-constructed PopupData instead has a null
            /// Callback.
            /// </summary>
            public PopupData(PopupID popupId, Action<GameObject> callback)
            {
                PopupID = popupId;
                Callback = callback;
            }
        }
    }
}
