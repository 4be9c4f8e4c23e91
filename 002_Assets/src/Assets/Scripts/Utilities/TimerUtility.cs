/*
 * Runs timers as coroutines on one registered singleton object, so callers need not own a
 * behaviour of their own. SetTimer calls an action once after a delay, while TimerCoroutine and
 * Stop start and cancel any routine; all of them stop with this object.
 */
namespace Assets.Scripts.Utilities
{
    using Battles;
    using RalneVia;
    using RalneVia.SingletonSystem;
    using System;
    using System.Collections;
    using System.Diagnostics.CodeAnalysis;
    using UnityEngine;

    using Object = UnityEngine.Object;

    public class TimerUtility : DJBehaviour, Singleton
    {
        protected override void Awake()
        {
            this.Singletons.Register<TimerUtility>(this);
        }

        public Coroutine TimerCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        public void Stop(Coroutine coroutine)
        {
            StopCoroutine(coroutine);
        }

        /// <summary>
        /// Returns nothing, so a timer set here cannot be cancelled on its own.
        /// </summary>
        public void SetTimer(float time, Action onComplete)
        {
            TimerCoroutine(Timer(time, onComplete));
        }
        
        /// <summary>
        /// Waits one period before each call, so the first call comes after period seconds, not at
        /// once.
        /// </summary>
        private IEnumerator RepeatingTimer(float period, Action onRepeat)
        {
            WaitForSeconds delay = new WaitForSeconds(period);
            while (this.gameObject.activeInHierarchy)
            {
                yield return delay;
                onRepeat();
            }

        }

        private IEnumerator Timer(float time, Action onComplete)
        {
            // For zero or tiny delays onComplete runs without yielding, inside the StartCoroutine
            // call itself.
            if (time > 0.0001f)
            {
                yield return new WaitForSeconds(time);
            }
            onComplete();
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                this.Singletons.Remove<TimerUtility>();
            }
        }
    } 
}
