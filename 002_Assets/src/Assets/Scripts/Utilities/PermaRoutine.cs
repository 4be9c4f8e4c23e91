/*
 * Lets static code start and stop coroutines on one hosting component. The most recently awakened
 * instance becomes the host, so an instance must have run Awake before Start or Stop is called.
 */
using System.Collections;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public class PermaRoutine : DJBehaviour {
        private static PermaRoutine instance;

        protected override void Awake() {
            base.Awake();
            instance = this;
        }

        public static Coroutine Start(IEnumerator routine) {
            return instance.StartCoroutine(routine);
        }
        
        public static void Stop(Coroutine routine) {
            instance.StopCoroutine(routine);
        }
    }
}
