/*
 * Destroys its own GameObject once the serialized delay has passed after Start, counted in scaled
 * time because it uses WaitForSeconds.
 */
using RalneVia;
using RalneVia.Utils;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities {
    public class TimeDestruction : DJBehaviour {
        [SerializeField]
        private float timeBeforeDestruction = 0f;

        private IEnumerator Start() {
            yield return new WaitForSeconds(timeBeforeDestruction);
            Destroy(gameObject);
        }
    }

}
