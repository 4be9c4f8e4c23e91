/*
 * Retries a failed ability activation on the server. When activation fails with less than
 * QueueBuffer seconds of cooldown left, a coroutine waits until the ability manager unlocks, tries
 * again and then ends the queue. RPCs tell clients when a queue starts and ends, and any aim
 * update cancels a pending queue.
 */
using System;
using System.Collections;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers {
    public class ShotQueueing : DJNetworkBehaviour {
        const float QueueBuffer = 2f;

        [ComponentRef]
        Aimer aimer;
        [ComponentRef]
        AbilityManager manager;

        Coroutine queueRoutine;

        public event Action OnStartQueue;
        public event Action OnEndQueue;

        void OnFailed () {
            // Example: 1.5 seconds of cooldown left is under the 2-second buffer and queues a
            // retry; 3 seconds is ignored. A second failure while a retry is queued starts nothing
            // new.
            if (manager.CurCooldown < QueueBuffer && queueRoutine == null) {
                queueRoutine = StartCoroutine (QueueActivate ());
                RpcStartQueue ();
            }
        }

        [ClientRpc]
        void RpcStartQueue () {
            OnStartQueue.Fire ();
        }

        [ClientRpc]
        void RpcEndQueue () {
            OnEndQueue.Fire ();
        }

        IEnumerator QueueActivate () {
            while (manager.Locked) {
                yield return null;
            }

            manager.TryActivate ();
            // Runs after every retry, successful or not, to notify clients and clear the handle so
            // a later failure can queue again.
            CancelQueue ();
        }

        /// <summary>
        /// Does nothing when no queue is running, so aim updates without a queue send no RPC.
        /// </summary>
        public void CancelQueue () {
            if (queueRoutine != null) {
                RpcEndQueue ();
                StopCoroutine (queueRoutine);
                queueRoutine = null;
            }
        }

        void OnEnable () {
            if (NetworkServer.active) {
                aimer.OnUpdateAim += CancelQueue;
                manager.OnAbilityFailedActivate += OnFailed;
            }
        }

        void OnDisable () {
            if (NetworkServer.active) {
                aimer.OnUpdateAim -= CancelQueue;
                manager.OnAbilityFailedActivate -= OnFailed;
            }
        }
    }
}
