/*
 * Exposes a dialog button's localized label and its Button component; Button is fetched from this
 * same GameObject on every access, so it is null when none is attached.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Dialog
{
    public class ButtonObject : DJBehaviour
    {
        [SerializeField]
        private LocalizedTextSetter text;
        
        public LocalizedTextSetter Text
        {
            get
            {
                return text;
            }
        }

        public Button Button
        {
            get
            {
                return GetComponent<Button>();
            }
        }
    }
}
