/*
 * Lets a UI object show or hide one popup by its PopupID through the PopupManager singleton.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.UI.Popup {
    public class ShowPopupWrapper : DJBehaviour {
        [SerializeField, FormerlySerializedAs("popup")] protected PopupID popupId;

        protected virtual void Setup(GameObject popup)
        {
        }

        public virtual void ShowPopup()
        {
            // Setup is passed as the show callback, so subclasses that override it receive the
            // spawned popup instance.
            Singletons.Depend<PopupManager>(
                manager => manager.QueuePopup(popupId, Setup)
            );
        }

        public virtual void HidePopup()
        {
            Singletons.Depend<PopupManager>(
                manager => manager.HidePopup(popupId)
            );
        }
    }
}
