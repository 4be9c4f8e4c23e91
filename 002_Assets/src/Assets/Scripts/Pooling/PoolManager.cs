using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

using Assets.Scripts.Battles;
using Assets.Scripts.Utilities;

using RalneVia;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.Pooling
{
    /// <summary>
    /// PoolId has no data; each asset instance is itself the key, so two PoolId assets always name
    /// two different pools.
    /// </summary>
    [CreateAssetMenu(fileName = "PoolId", menuName = "Data/Pooling/PoolId")]
    public class PoolId : DJScriptableObject { }

    /// <summary>
    /// Registry of re-usable pools that cache gameobjects over use.
    /// </summary>
    public class PoolManager : DJBehaviour, Singleton
    {
        // Pool Id to pool
        private Dictionary<PoolId, ObjectPoolQueue> pools = new Dictionary<PoolId, ObjectPoolQueue>();

        /// <summary>
        /// Looking up an ID is a caller error unless RegisterPool has already run for that same
        /// asset.
        /// </summary>
        public ObjectPoolQueue GetPool(PoolId id)
        {
            Assert(pools.ContainsKey(id), "There was no pool for ID '%'", id);
            return pools[id];
        }

        /// <summary>
        /// Register a pool instance under the given ID.
        /// </summary>
        /// <param name="id">ID of the pool.</param>
        /// <param name="pool">Pool to register.</param>
        public void RegisterPool(PoolId id, ObjectPoolQueue pool)
        {
            // Each ID maps to at most one pool; registering a second pool under an ID that is
            // still registered is reported.
            Assert(!pools.ContainsKey(id), "There is already a pool for ID '%'.", id);
            pools[id] = pool;
        }

        public void UnregisterPool(PoolId id)
        {
            Assert(pools.ContainsKey(id), "Tried to unregister a pool for an ID that didn't have any pool registered for it: '%'", id);
            pools.Remove(id);
        }

        protected override void Awake()
        {
            base.Awake();
            // Registering in Awake lets other components reach this manager through Singletons.
            Singletons.Register(this);
        }

        /// <summary>
        /// Unregister this manager from the singletons unless the app is closing.
        /// </summary>
        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<PoolManager>();
            }
        }
    }
}
