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
            public PopupData(PopupID popupId, Action<GameObject> callback)
            {
                PopupID = popupId;
                Callback = callback;
            }
        }
    }
}
