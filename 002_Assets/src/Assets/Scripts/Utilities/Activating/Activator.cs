/*
 * Central entry point for shared activation: any number of requestors can ask for a subject to be
 * on or off, and the subject's state is derived from all open requests. The object-taking
 * overloads wrap their subject through ActivationWrapper. Each IActivatable then goes to its own
 * SubjectHandler, created on first use. EndRequest withdraws one requestor's vote. SetActive
 * bypasses this bookkeeping and sets the state directly.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using UnityEngine;
namespace Assets.Scripts.Utilities.Activating {
    public static class Activator {
        /// <summary>
        /// Holds one handler per wrapped subject until Reset, which does not clear
        /// ActivationWrapper's cache.
        /// </summary>
        private static Dictionary<IActivatable, SubjectHandler> subjects = new Dictionary<IActivatable, SubjectHandler>();

        public static void Request(object requestor, object subject, bool state) {
            // The requestor is passed along so that pointer subjects can resolve per requestor.
            var activatable = ActivationWrapper.Wrap(subject, requestor);
            Request(requestor, activatable, state);
        }

        public static void Reset() {
            subjects.Clear();
        }

        public static void Request(object requestor, object[] subjectList, bool state) {
            foreach (var subject in subjectList) {
                Request(requestor, subject, state);
            }
        }

        public static void Request(object requestor, UnityEngine.Object[] subjectList, bool state) {
            foreach (var subject in subjectList) {
                // Unity's null check also drops destroyed objects; the object[] overload does no
                // filtering.
                if (subject != null) {
                    Request(requestor, subject, state);
                }
            }
        }

        public static void Request(object requestor, IActivatable subject, bool state) {
            GetHandler(subject).Request(requestor, state);
        }

        public static void EndRequest(object requestor, object subject) {
            // Ending a request on a subject that was never requested still creates its wrapper and
            // handler. The handler then finds no entry and ignores the call.
            var activatable = ActivationWrapper.Wrap(subject, requestor);
            EndRequest(requestor, activatable);
        }

        public static void EndRequest(object requestor, object[] subjectList) {
            foreach (var subject in subjectList) {
                EndRequest(requestor, subject);
            }
        }

        public static void EndRequest(object requestor, UnityEngine.Object[] subjectList) {
            foreach (var subject in subjectList) {
                if (subject != null) {
                    EndRequest(requestor, subject);
                }
            }
        }

        public static void EndRequest(object requestor, IActivatable subject) {
            GetHandler(subject).EndRequest(requestor);
        }

        public static void SetActive(GameObject requestor, UnityEngine.Object subject, bool enabled) {
            // These as-casts rely on Unity's bool conversion, which is false for null or destroyed
            // objects.
            if (subject as Behaviour) {
                ((Behaviour)subject).enabled = enabled;
            } else if (subject as GameObject) {
                ((GameObject)subject).SetActive(enabled);
            } else if (subject as BootstrapId) {
                // A BootstrapId is resolved through the requestor's Bootstrapper component, and
                // the result is then set by recursion.
                SetActive(requestor, requestor.GetComponent<Bootstrapper>().Get((BootstrapId)subject), enabled);
            } else {
                throw new Exception("SetEnabled() with type " + subject.GetType() +
                                    " is not currently supported.");
            }
        }

        /// <summary>
        /// Extension method; BootstrapIds that are not valid for the current platform are skipped
        /// rather than resolved.
        /// </summary>
        public static void SetActive(this GameObject requestor, UnityEngine.Object[] subjectList, bool enabled) {
            foreach (var subject in subjectList) {
                if ((subject as BootstrapId) && !((BootstrapId) subject).IsValidPlatform()) {
                    continue;
                }
                SetActive(requestor, subject, enabled);
            }
        }

        /// <summary>
        /// A new handler records the subject's IsActive at this moment as the state to restore when
        /// all requests end.
        /// </summary>
        private static SubjectHandler GetHandler(IActivatable subject) {
            SubjectHandler handler;
            if (!subjects.TryGetValue(subject, out handler)) {
                handler = new SubjectHandler(subject);
                subjects[subject] = handler;
            }

            return handler;
        }
    }
}
