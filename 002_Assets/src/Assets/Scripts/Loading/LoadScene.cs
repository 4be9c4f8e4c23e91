using System.Collections.Generic;
using UnityEngine;
using RalneVia;
using RalneVia.SingletonSystem;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Loading
{
    /// <summary>
    /// Loads the next scene once every LoadingBlocker of the loading scene is ready.
    /// </summary>
    public class LoadScene : DJBehaviour, Singleton
    {
        [SerializeField]
        SceneField scene;

        List<LoadingBlocker> blockers = new List<LoadingBlocker>();
        /// <summary>
        /// started blocks any load before Start has run. loading stops a second load after all
        /// blockers are ready.
        /// </summary>
        bool started;
        bool loading;

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register(this);
        }

        void Start()
        {
            // Every blocker of the scene has registered in its Awake by now.
            started = true;
            LoadWhenReady();
        }

        void OnDestroy()
        {
            Singletons.Remove<LoadScene>();
        }

        public void Register(LoadingBlocker blocker)
        {
            blockers.Add(blocker);
            // Every readiness event checks all blockers again, so the last blocker to become ready
            // triggers the load.
            blocker.OnReady.Event += LoadWhenReady;
        }

        void LoadWhenReady()
        {
            // A destroyed blocker (a duplicate of a persistent one) no longer holds the loading.
            if (!started || loading || !blockers.TrueForAll(b => b == null || b.OnReady.Fired))
            {
                return;
            }

            loading = true;
            LogInfo("All % loading blockers are ready, loading scene '%'.", blockers.Count, scene.SceneName);
            DJSceneManager.LoadScene(scene);
        }
    }
}
