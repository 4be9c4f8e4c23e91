/*
 * Destroys the networked object on the server, either immediately or after a delay run as a
 * coroutine; both calls do nothing on clients.
 */
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities {
    [UtilityTag]
    public class NetworkDestroyOnDeath : DJBehaviour {
        public void OnDeath() {
            if (NetworkServer.active) {
                NetworkServer.Destroy(gameObject);
            }
        }

        public void OnDelayedDeath(float timeBeforeDestruction) {
            if(NetworkServer.active) {
                StartCoroutine(DelayedDeath(timeBeforeDestruction));
            }
        }

        /// <summary>
        /// After the wait, OnDeath checks the server state again.
        /// </summary>
        System.Collections.IEnumerator DelayedDeath(float time) {
            if (NetworkServer.active) {
                yield return new WaitForSeconds(time);
                OnDeath();
            }
        }
    }
}
