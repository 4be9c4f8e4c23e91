/*
 * Pools instances of a prefab. Awake pre-creates queueSize inactive copies and registers the pool
 * with PoolManager under poolId through Singletons.Depend. DequeueGameObject activates and returns
 * a free instance, growing the pool when none is free. With timeout on, it also schedules the
 * instance's return after maxLifetime seconds. EnqueueGameObject cancels any pending timeout and
 * deactivates the object. The init and registered flags let ForceInit run setup early without it
 * repeating.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.Pooling;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public partial class ObjectPoolQueue : DJBehaviour {
        [SerializeField]
        private PoolId poolId;
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private int queueSize;
        [SerializeField]
        private bool timeout;
        [SerializeField]
        private float maxLifetime;
        [SerializeField]
        private bool enabledOnServers;
		
        private bool init = false;
        private bool registered = false;
        private Queue<GameObject> availablePool;
        private List<GameObject> allPool;
        private Dictionary<GameObject, Coroutine> timeouts = new Dictionary<GameObject, Coroutine>();

		public ObjectPoolQueue() {
			availablePool = new Queue<GameObject>();
			allPool = new List<GameObject>();
		}

        protected override void Awake() {
            if (init) {
                return;
            }
            init = true;
            
            base.Awake();

            for (var i = 0; i < queueSize; i++) {
                IncrementQueue();
            }

            Singletons.Depend<PoolManager>(p => {
                if (registered) {
                    return;
                }

                p.RegisterPool(poolId, this);
                registered = true;
            });
        }

        public void ForceInit() {
            Awake();
        }

        private void IncrementQueue() {
            var obj = Instantiate(prefab);
            obj.SetActive(false);
            availablePool.Enqueue(obj);
            allPool.Add(obj);
			// Names are numbered by pool size, so the third instance of a prefab named Shell
			// becomes "Shell 3".
			obj.name = $"{prefab.name} {allPool.Count}";
        }

        /// <summary>
        /// Removes its own entry before returning the object, so EnqueueGameObject does not try to
        /// stop this coroutine.
        /// </summary>
        private IEnumerator ObjectTimeout(float time, GameObject obj) {
            yield return new WaitForSeconds(time);
            timeouts.Remove(obj);
            EnqueueGameObject(obj);
        }

        public GameObject DequeueGameObject() {
            // An empty queue adds one new instance, so the pool can grow past queueSize.
            if (availablePool.Count == 0) {
                IncrementQueue();
            }
            var obj = availablePool.Dequeue();
            obj.SetActive(true);
            if(timeout) {
                timeouts[obj] = StartCoroutine(ObjectTimeout(maxLifetime, obj));
            }
            return obj;
        }

        public void EnqueueGameObject(GameObject obj) {
            Coroutine running;
            if (timeouts.TryGetValue(obj, out running)) {
                StopCoroutine(running);
                timeouts.Remove(obj);
            }

            // While the app is closing, returned objects are neither queued nor deactivated,
            // though any timeout is still cancelled.
            if (App.Closing) {
                return;
            }

            availablePool.Enqueue(obj);
            obj.SetActive(false);
        }

        public void EnqueueAll() {
            // Clears first so objects that were already free are not queued twice; every instance
            // ever created ends up queued once.
            availablePool.Clear();
            foreach(var obj in allPool) {
                EnqueueGameObject(obj);
            }
        }

        private void OnDestroy() {
            if (App.Closing) {
                return;
            }

            // Unregisters only if this pool did register and PoolManager is still registered.
            if (registered && Singletons.IsRegistered<PoolManager>()) {
                Singletons.Get<PoolManager>().UnregisterPool(poolId);
            }
        }
    }
}
