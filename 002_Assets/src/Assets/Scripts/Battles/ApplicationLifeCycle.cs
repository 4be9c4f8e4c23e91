/*
 * A singleton kept across scene loads that holds the application state, raises OnStateChange when
 * ForceUpdateState sets it, and exposes a static return-to-metagame event.
 */
using System;
using Assets.Scripts.Battles;
using Assets.Scripts.Utilities;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using RalneVia;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Battles
{
    public class ApplicationLifeCycle : DJBehaviour, Singleton
    {
        public static event Action OnReturnToMetagame;
        public Scene CurrentScene
        {
            get
            {
                return SceneManager.GetActiveScene();
            }
        }

        public ApplicationState CurrentState { get; private set; }
        public event Action<ApplicationState> OnStateChange;
        public EmptyEvent OnCancelConnection = new EmptyEvent();

        public static void RaiseOnReturnToMetagame()
        {
            OnReturnToMetagame.Fire();
        }

        // Use this for initialization
        void Start()
        {
            // Survives scene changes; because it registers in Start rather than Awake, Singletons
            // finds it only from then on.
            DontDestroyOnLoad(gameObject);
            Singletons.Register(this);
        }

        public void ForceUpdateState(ApplicationState state)
        {
            // The event fires even when the state is unchanged.
            CurrentState = state;
			OnStateChange.Fire(CurrentState);
        }
    }
}
