/*
 * Scene singleton that relays entity dropped, placed and spawned events, so listeners can
 * subscribe in one place instead of finding each spawner. Other code raises the events through the
 * Raise methods. It registers in Awake and removes itself on destroy, unless the app is closing.
 */
namespace Assets.Scripts.Battles.Entities
{
    using RalneVia;
    using RalneVia.SingletonSystem;
    using RalneVia.Utils;
    using System;
    using UnityEngine;

    public class GlobalEntitySpawner : DJBehaviour, Singleton
    {
        public event Action<GameObject> OnEntityDropped;
        public event Action<GameObject> OnEntityPlaced;
        public event Action<GameObject> OnEntitySpawned;

        public void RaiseOnEntityDropped(GameObject go)
        {
            OnEntityDropped.Fire(go);
        }

        public void RaiseOnEntityPlaced(GameObject go)
        {
            OnEntityPlaced.Fire(go);
        }

        public void RaiseOnEntitySpawned(GameObject go)
        {
            OnEntitySpawned.Fire(go);
        }

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register<GlobalEntitySpawner>(this);
        }

        private void OnDestroy()
        {
            if (App.Closing)
                return;

            Singletons.Remove<GlobalEntitySpawner>();
        }
    }
}
