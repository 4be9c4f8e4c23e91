/*
 * Invokes the UnityEvent once at Start if the option is true; later changes are ignored.
 */
namespace Assets.Scripts.Developer {

	using RalneVia;
	using UnityEngine;
	using UnityEngine.Events;

	public class EventIfDeveloperOptionSet : DJBehaviour {

		[SerializeField]
		DeveloperOption option;

		[SerializeField]
		UnityEvent evt;

		void Start() {
			if (option.Value) {
				evt.Invoke();
			}
		}

	}

}
