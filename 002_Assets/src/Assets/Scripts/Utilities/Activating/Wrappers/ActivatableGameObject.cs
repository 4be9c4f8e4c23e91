/*
 * Lets a GameObject declare its own control mode and default state for the activation system.
 * ActivationWrapper returns this component in place of a generic wrapper.
 */
using System;
using UnityEngine;

using RalneVia;
namespace Assets.Scripts.Utilities.Activating.Wrappers {
    public class ActivatableGameObject : DJBehaviour, IActivatable {
        [SerializeField] ActivationControl control;
        [SerializeField] DefaultStateSetting defaultState;
        [SerializeField] bool applyDefaultState;

		/// <summary>
		/// Disables the object at start only when applyDefaultState is set; ApplyDefaultState
		/// ignores that flag.
		/// </summary>
		void Start() {
			if (applyDefaultState && defaultState == DefaultStateSetting.Disabled) {
				gameObject.SetActive(false);
			}
        }

        public void ApplyDefaultState() {
            if (defaultState == DefaultStateSetting.Disabled) {
                gameObject.SetActive(false);
            }
        }

		public void SetActive(bool active) {
			gameObject.SetActive(active);
		}

		public ActivationControl Control => control;

		/// <summary>
		/// Reports the configured default rather than the live state unless the setting is Auto.
		/// This is the value SubjectHandler captures and restores when all requests end.
		/// </summary>
		public bool IsActive {
			get {
				switch (defaultState) {
                    case DefaultStateSetting.Auto: return gameObject.activeSelf;
				    case DefaultStateSetting.Enabled: return true;
				    case DefaultStateSetting.Disabled: return false;
				    default:
					    throw new ArgumentOutOfRangeException();
                }
			}
		}

		public override string ToString() {
			return "(Activatable GameObject)-" + gameObject.name;
		}

		enum DefaultStateSetting {
			Auto,
			Enabled,
			Disabled
		}

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
    }
}
