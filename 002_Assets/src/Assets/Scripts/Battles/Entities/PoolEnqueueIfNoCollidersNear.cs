/*
 * While enabled, checks once a second for colliders in the mask that overlap a circle around the
 * object. The first time none are found, it hands the object back to its pool and stops checking.
 */
using System.Collections;
using Assets.Scripts.Pooling;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities {
    public class PoolEnqueueIfNoCollidersNear : DJBehaviour {
        [SerializeField]
        PoolId poolId;
        [SerializeField]
        LayerMask colliderMask;
        /// <summary>
        /// Reused on every loop instead of allocating a new wait each time.
        /// </summary>
        WaitForSeconds oneSecond = new WaitForSeconds(1f);

        IEnumerator CheckForColliders() {
            while (isActiveAndEnabled) {
                yield return oneSecond;

                // The radius is the x scale, e.g. a scale of 3 checks 3 units around the position.
                var col = Physics2D.OverlapCircle(transform.position, transform.localScale.x, colliderMask);

                if (!col) {
                    var poolManager = Singletons.Get<PoolManager>();
                    var pool = poolManager.GetPool(poolId);

                    pool.EnqueueGameObject(gameObject);

                    break;
                }
            }
        }

        void OnEnable() {
            StartCoroutine(CheckForColliders());
        }

        void OnDisable() {
            StopAllCoroutines();
        }
    }
}
