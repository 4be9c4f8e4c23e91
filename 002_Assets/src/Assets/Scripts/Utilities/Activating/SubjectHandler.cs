/*
 * Tracks the open requests for one subject and recomputes the subject's state after each change.
 */
using System.Collections.Generic;
namespace Assets.Scripts.Utilities.Activating {
    public class SubjectHandler {
        /// <summary>
        /// One entry per requestor; a repeated request from the same requestor replaces its earlier
        /// state.
        /// </summary>
        readonly Dictionary<object, bool> requests;
        readonly IActivatable subject;
        /// <summary>
        /// Captured from IsActive when the handler is created, and restored once the last request
        /// ends.
        /// </summary>
        readonly bool defaultState;
        public SubjectHandler(IActivatable subject) {
            this.subject = subject;
            defaultState = subject.IsActive;
            requests = new Dictionary<object, bool>();
        }

        public void Request(object requestor, bool state) {
            Log("received request from " + requestor + " on " + subject + " to state " + state);
            requests[requestor] = state;
            Evaluate();
        }

        public void EndRequest(object requestor) {
            // Removing first means an unknown requestor changes nothing and triggers no
            // evaluation.
            if (!requests.Remove(requestor)) {
                Log("requestor not found, ignoring");
                return;
            }

            if (subject == null) {
                // This subject object was destroyed!
                Log("subject was null, ignoring");
                return;
            }

            Log("ending request from " + requestor + " on " + subject);
            Evaluate();
        }

        void Evaluate() {
            // With no requests left, the subject goes back to defaultState instead of going
            // through ActivationController. Example: the default is true, A requests false and
            // then ends its request, and the subject becomes active again.
            if (requests.Count == 0) {
                Log("setting subject to default state: " + defaultState);
                subject.SetActive(defaultState);
                return;
            }

            var result = ActivationController.Evaluate(subject.Control, requests);
            Log("requests evaluated to " + result);
            subject.SetActive(result);
        }

        void Log(string s) {
        }
    }
}
