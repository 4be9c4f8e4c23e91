/*
 * A persistent singleton that restarts the game by loading a configured scene, recording the cause
 * first. When session watching is on, it notes the time the app pauses. On resume, it restarts
 * with SessionTimeout if the pause lasted at least maxSecondsForAppPause.
 */
using UnityEngine;
using RalneVia;
using RalneVia.SingletonSystem;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Loading
{
    public class GameRestartManager : DJBehaviour, Singleton
    {
        public enum RestartCause { SessionTimeout, GameError, RestoreAccount, OtherDeviceActive, IdleGame };

        public RestartCause LastRestartCause { get; private set; }

        [SerializeField]
        bool enableSessionWatching;

        [SerializeField]
        SceneField restartScene;

        [SerializeField]
        float maxSecondsForAppPause = 600f;

        /// <summary>
        /// Set on pause and cleared on resume, so a resume without a recorded pause does nothing.
        /// </summary>
        float? lastPauseTime;

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register<GameRestartManager> (this);

			DontDestroyOnLoad (gameObject);
        }

        void OnApplicationPause(bool pause)
        {
            if (enableSessionWatching)
            {
                if (pause)
                    lastPauseTime = Time.realtimeSinceStartup;
                else
                {
                    if (lastPauseTime.HasValue)
                    {
                        // Example: paused at 100 s and resumed at 700 s gives 600, which meets the
                        // 600 default and triggers a restart.
                        float difference = Time.realtimeSinceStartup - lastPauseTime.Value;

                        if (difference >= maxSecondsForAppPause)
                            InitiateGameRestart(RestartCause.SessionTimeout);
                    }
                    
                    lastPauseTime = null;
                }
            }
        }

        public void InitiateGameRestart(RestartCause cause)
        {
            // Set before the scene load, so the cause is already available to code that runs when
            // the restart scene loads.
            LastRestartCause = cause;
            DJSceneManager.LoadScene(restartScene);
        }
    }
}
