/*
 * Turns arbitrary subjects into IActivatable instances and caches the result per subject object.
 * Every request on the same subject therefore reaches the same wrapper, and through it the same
 * handler in Activator. Reset clears the cache.
 */
using Assets.Scripts.Utilities.Activating.Wrappers;
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Scripts.Utilities.Activating {
    public static class ActivationWrapper {
        /// <summary>
        /// Keyed by the resolved subject, not by the pointer.
        /// </summary>
        private static readonly Dictionary<object, IActivatable> cache = new Dictionary<object, IActivatable>();

        public static void Reset() {
            cache.Clear();
        }
        public static IActivatable Wrap(object subject, object requestorObj) {
            //Is it already wrapped?
            var activationSubject = subject as IActivatable;
            if (activationSubject != null) {
                return activationSubject;
            }

            //Is it a pointer?
            var pointer = subject as IActivatablePointer;
            if (pointer != null) {
                subject = pointer.Get(requestorObj);
            }

            IActivatable wrapper;
            if (cache.TryGetValue(subject, out wrapper)) {
                return wrapper;
            }

            //Doesn't exist, let's create it
            wrapper = Create(subject);
            cache[subject] = wrapper;

            return wrapper;
        }

        private static IActivatable Create(object subject) {
            var go = subject as GameObject;
            if (go != null) {
                //Does it have an activation component?
                var activatable = go.GetComponent<ActivatableGameObject>();
                if (activatable != null) {
                    return activatable;
                }

                //Use the default wrapper
                return new DefaultGameObjectWrapper(go);
            }

            var behaviour = subject as Behaviour;
            if (behaviour != null) {
                return new BehaviourWrapper(behaviour);
            }

            // A subject that is neither a GameObject nor a Behaviour throws, naming its type.
            throw new System.NotImplementedException(subject.GetType().Name);
        }
    }
}
