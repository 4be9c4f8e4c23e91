/*
 * Lets callers run an action when a GameObject is destroyed. QuickAdd reuses or adds an
 * OnDestroyEvent component and subscribes the action, and OnDestroy fires the Destroyed event.
 */
using System;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public class OnDestroyEvent : DJBehaviour {
        public readonly OneTimeEvent Destroyed = new OneTimeEvent();

        public static void QuickAdd(GameObject target, Action onDestroy) {
            var evt = target.GetComponent<OnDestroyEvent>();
            if (evt == null) {
                evt = target.AddComponent<OnDestroyEvent>();
            }
            evt.Destroyed.Event += onDestroy;
        }

        private void OnDestroy() {
            Destroyed.Fire();
        }
    }
}
