/*
 * Gives dialog code read-only access to a window's localized text, the transform holding its
 * buttons and its modal GameObject, all assigned in the inspector. The properties return the
 * fields as they are, so an unassigned field comes back null.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Dialog
{
    public partial class WindowObject : DJBehaviour
    {
        [SerializeField]
        private LocalizedTextSetter text;

        [SerializeField]
        private Transform buttonGroup;

        [SerializeField]
        private GameObject modal;

        public LocalizedTextSetter Text
        {
            get
            {
                return text;
            }
        }

        public Transform ButtonGroup
        {
            get
            {
                return buttonGroup;
            }
        }

        public GameObject Modal
        {
            get
            {
                return modal;
            }
        }
    }
}
