/*
 * Makes a Selectable usable as an activation subject by mapping the active state onto
 * interactable.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.Utilities.Activating.Wrappers {
    public class ActivatableButton : DJBehaviour, IActivatable {
        [SerializeField] 
        ActivationControl control;

        [ComponentRef]
		Selectable selectable;

        /// <summary>
        /// Looks up the Selectable on first use if the reference was not set.
        /// </summary>
        void Get() {
			if (selectable == null) {
				selectable = GetComponent<Selectable>();
            }
		}

		public void SetActive(bool active) {
			Get();

			if (selectable != null)
			    selectable.interactable = active;
		}

		public ActivationControl Control => control;

		public bool IsActive {
			get {
				Get();
                // Without a Selectable, the button reports itself inactive and SetActive does
                // nothing.
                return selectable && selectable.interactable;
            }
		}
	}
}
