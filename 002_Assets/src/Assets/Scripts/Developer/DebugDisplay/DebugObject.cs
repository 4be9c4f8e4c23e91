/*
 * Registers itself, or a chosen child, with DebugManager once the manager exists, and unregisters
 * on destroy.
 */
namespace Assets.Scripts.Developer.DebugDisplay {
	using RalneVia;
	using UnityEngine;

	public partial class DebugObject : DJBehaviour {

		DebugManager debugManager;

		[SerializeField]
		bool registerChild;

		[SerializeField]
		GameObject childObject;

		GameObject registeredObject;

		[SerializeField]
		KeyCode toggleKey;

		public KeyCode ToggleKey {
			get {
				return toggleKey;
			}
		}

		public GameObject RegisteredObject {
			get {
				return registeredObject;
			}
		}

		protected override void Awake() {
			base.Awake();

			Singletons.Depend<DebugManager>(
				(db) => {
					debugManager = db;

					// registerChild picks what the manager will switch on and off: this object or
					// childObject.
					if (!registerChild) {
						registeredObject = gameObject;
						debugManager.Register(this);
					} else {
						if (childObject == null) {
							Debug.LogError("Trying to register a child which is null");
						}
						registeredObject = childObject;
						debugManager.Register(this);
					}
				}
			);
		}

		void OnDestroy() {
			// This is null when the object is destroyed before the manager ever appeared, so there
			// is nothing to unregister.
			if (debugManager != null) {
				debugManager.UnRegister(this);
			}
		}
	}
}
