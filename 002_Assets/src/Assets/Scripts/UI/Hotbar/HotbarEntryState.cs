/*
 * Inspector-set bundle of colors plus an interactable flag that describes how a hotbar entry
 * looks, exposed through read-only properties. HotbarEntry applies one instance when the cost is
 * affordable and another when it is not.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Hotbar
{
    [System.Serializable]
    public class HotbarEntryState
    {
        [SerializeField]
        private Color costBackground;

        [SerializeField]
        private Color background;
        
        [SerializeField]
        private Color icon;
        
        /// <summary>
        /// Copied to the entry button's raycastTarget, so false stops the button from receiving
        /// pointer hits.
        /// </summary>
        [SerializeField]
        private bool interactable;
        
        /// <summary>
        /// Applied to both the entry's icon and its afford icon.
        /// </summary>
        [SerializeField]
        private Color iconColor;

        public Color CostBackground
        {
            get { return costBackground; }
        }

        public Color Background
        {
            get { return background; }
        }

        public Color Icon
        {
            get { return icon; }
        }

        public bool Interactable
        {
            get { return interactable; }
        }

        public Color IconColor
        {
            get { return iconColor; }
        }
    }
}
