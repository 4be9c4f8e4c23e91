/*
 * Exposes activation requests on one serialized subject as instance methods that take the
 * requestor.
 */
using UnityEngine;
using RalneVia;
namespace Assets.Scripts.Utilities.Activating.Helpers {
    public class ActivatorHelper : DJBehaviour {
        [SerializeField]
        private UnityEngine.Object subject;

        public void RequestActivate(UnityEngine.Object requestor) {
            Activator.Request(requestor, subject, true);
        }

        public void RequestDeactivate(UnityEngine.Object requestor) {
            Activator.Request(requestor, subject, false);
        }

        public void EndRequest(UnityEngine.Object requestor) {
            Activator.EndRequest(requestor, subject);
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; an unset subject
        /// then defaults to this GameObject.
        /// </summary>
        void Reset() {
            OnValdiate();
        }

        private void OnValdiate() {
            if (subject == default(UnityEngine.Object))
                subject = gameObject;
        }
    }
}
