/*
 * Configures a popup prefab for PopupManager: its identity, layer, background style and behavior,
 * plus show and hide events that the manager raises. HideMyself lets the popup ask to be closed
 * through OnHideRequested, which the manager subscribes to while the popup is showing.
 * PopupRegistrationUtils adds the animation components a popup needs.
 */
using System;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Popup {
    public class PopupRegistration : DJBehaviour {
        [SerializeField] private PopupID identifier;
        [Tooltip("Setting to overlay/darken surroundings")]
        [SerializeField] private bool modal;
        [SerializeField] private PopupLayer layer;
        [SerializeField] private ModalBackgroundStyle modalStyle;
        [SerializeField] private ModalBackgroundBehavior modalBehavior;
        
        public PopupID Identifier { get { return identifier; } }
        public PopupLayer Layer { get { return layer; } }
        public bool Modal { get { return modal; } }
        public ModalBackgroundStyle ModalBackgroundStyle { get { return modalStyle; } }
        public ModalBackgroundBehavior ModalBehavior { get { return modalBehavior; } }

        public Action<PopupID> OnHideRequested;
        public EmptyEvent OnShow = new EmptyEvent();
        public EmptyEvent OnHide = new EmptyEvent();

        public void HideMyself() {
            Singletons.Depend<PopupManager>(manager => {
                // Nothing happens when no handler is attached, for example when the manager is not
                // currently showing this popup.
                if (OnHideRequested != null) OnHideRequested(identifier);
            });
        }
    }

    public static class PopupRegistrationUtils {
        public static PopupAnimator AddPopupAnimator(PopupRegistration popup) {
            // The CanvasGroup is ensured first because PopupAnimator requires one; repeated calls
            // reuse the existing components.
            if (popup.gameObject.GetComponent<CanvasGroup>() == null) {
                popup.gameObject.AddComponent<CanvasGroup>();
            }

            var anim = popup.gameObject.GetComponent<PopupAnimator>();
            if (anim == null) {
                anim = popup.gameObject.AddComponent<PopupAnimator>();
            }
            return anim;
        }
    }
}
