/*
 * Base for components the loading screen waits on. Each one registers itself with LoadScene in
 * Awake. A subclass calls Ready when its work is done, which fires OnReady and marks taskId
 * complete on the LoadingScreen.
 */
using UnityEngine;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.UI;

namespace Assets.Scripts.Loading
{
    public abstract class LoadingBlocker : DJBehaviour
    {
        [SerializeField]
        LoadingTaskId taskId = default(LoadingTaskId);

        public OneTimeEvent OnReady = new OneTimeEvent();

        protected override void Awake()
        {
            base.Awake();

            Singletons.Depend<LoadScene>(l => l.Register(this));
        }

        protected void Ready()
        {
            OnReady.Fire();

            Singletons.Depend<LoadingScreen>(l => l.CompleteTask(taskId));
        }

        protected void StartTimer()
        {
            LoadingScreen.StartTimer(taskId);
        }
    }
}
