/*
 * Runs actions after a delay in seconds. It uses one shared component that is created the first
 * time Instance is read and kept across scene loads. Every overload folds its arguments into a
 * closure that calls the plain Wait, which starts a coroutine that waits and then calls the action
 * once.
 */
using System;
using System.Collections;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Nodes {
    /// <summary>
    /// Runs callbacks after a delay
    /// </summary>
    public class TaskScheduler : DJBehaviour {
        private static TaskScheduler instance;

        public static TaskScheduler Instance {
            get {
                // Unity's == treats a destroyed component as null, so a destroyed scheduler is
                // replaced by a new one.
                if (instance == null) {
                    var holder = new GameObject("TaskScheduler");
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<TaskScheduler>();
                }
                return instance;
            }
        }

        public void Wait(float delay, Action action) {
            StartCoroutine(WaitRoutine(delay, action));
        }

        public void Wait<T>(float delay, Action<T> action, T arg) {
            // The arguments are captured now, so the action gets these values even if the caller's
            // variables change before it runs.
            Wait(delay, () => action(arg));
        }

        public void Wait<T1, T2>(float delay, Action<T1, T2> action, T1 arg1, T2 arg2) {
            Wait(delay, () => action(arg1, arg2));
        }

        public void Wait<T1, T2, T3>(float delay, Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) {
            Wait(delay, () => action(arg1, arg2, arg3));
        }

        public void Wait<T1, T2, T3, T4>(float delay, Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4) {
            Wait(delay, () => action(arg1, arg2, arg3, arg4));
        }

        private IEnumerator WaitRoutine(float delay, Action action) {
            // WaitForSeconds counts scaled time, so with Time.timeScale at 0 the action does not
            // run until time moves again.
            yield return new WaitForSeconds(delay);
            action();
        }
    }
}
