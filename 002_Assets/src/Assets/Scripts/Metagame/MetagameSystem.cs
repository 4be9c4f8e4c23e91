/*
 * Persistent singleton that owns the loaded player and a MetagameManager that applies actions to
 * it at once. ExecuteAction also queues actions, and Update sends the queue to the "applyActions"
 * CloudScript function every ActionSendInterval seconds with an increasing id. A failed send puts
 * its batch back at the front of the queue. SendQueueASAP lets one caller force a send and be
 * called back, waiting for an in-flight request if there is one.
 */
using HeliumMetagame.Actions;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using HeliumMetagame;
using HeliumMetagame.Systems;
using HeliumMetagame.Util;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Metagame
{
    public class MetagameSystem : DJBehaviour, Singleton
    {
        public HeliumMetagame.DataModels.Player Player { get; private set; }

        private MetagameManager manager;
        /// <summary>
        /// Actions applied locally but not yet handed to a send.
        /// </summary>
        private List<MetagameAction> actions = new List<MetagameAction>();
        private float curTime;
        private int curId;
        private bool waitingForResponse;
        private bool sendQueueASAP;
        private Action sendQueueASAPCallback;

        [SingletonRef]
        private VersionedCloudScript versionedCloudScript;

        /// <summary>
        /// Overwrites any existing TimeStamp with the current time.
        /// </summary>
        private void InitActions(MetagameAction[] newActions)
        {
            foreach (var action in newActions)
            {
                action.TimeStamp = TimeUtil.GetTime();
            }
        }

        public void ExecuteAction(params MetagameAction[] newActions)
        {
            InitActions(newActions);

            actions.AddRange(newActions);
            LogInfo("adding actions: " + actions.Count);
            manager.ExecuteActionQueue(newActions);
        }

        /// <summary>
        /// Applies the actions without queuing them, so this system never sends them.
        /// </summary>
        public void ExecuteClientAction(params MetagameAction[] newActions)
        {
            InitActions(newActions);
            manager.ExecuteActionQueue(newActions);
        }

        private void Update()
        {
            if (Player == null) return;

            // The timer resets even when the queue is empty. With an interval of 5, an action
            // added at 4.9 s goes out at 5 s, and one added at 5.1 s waits until 10 s.
            curTime += Time.deltaTime;
            if (curTime < Player.TitleData.Config.ActionSendInterval) return;

            curTime = 0;

            if (actions.Count <= 0) return;

            SendQueue(null);
        }

        public void SendQueueASAP(Action onComplete)
        {
            // Only one pending request is kept; a second caller gets this error and its callback
            // is never called.
            if (sendQueueASAP)
            {
                LogError("There is already a request to send queue ASAP, multiple subscribers is not supported!");
                return;
            }

            // Deferred: Received sends the queue as it stands then and passes this callback on.
            if (waitingForResponse)
            {
                sendQueueASAP = true;
                sendQueueASAPCallback = onComplete;
                return;
            }

            if (actions.Count == 0)
            {
                onComplete();
                return;
            }

            SendQueue(onComplete);
        }

        private void SendQueue(Action onComplete)
        {
            // Each send, including a resend after a failure, gets a new id starting from 1.
            curId++;

            var actionArray = actions.ToArray();
            var queue = new ActionQueue(curId, actionArray);
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "applyActions",
                GeneratePlayStreamEvent = true,
                FunctionParameter = queue
            };

            // The list is cleared before the call, so actions added while waiting form the next
            // batch. On error, InsertRange puts the failed batch ahead of them, so a failed [a, b]
            // with c queued meanwhile becomes [a, b, c].
            actions.Clear();
            waitingForResponse = true;
            versionedCloudScript.ExecuteCloudScript(request,
                (ok) =>
                {
                    Received(onComplete);
                    LogInfo("Sending metagame actions to PlayFab was successful:\n%", ok.ToString());
                },
                (err) =>
                {
                    actions.InsertRange(0, actionArray);
                    Received(onComplete);
                    LogError("Error sending metagame actions to PlayFab:\n%", err.ToString());
                }
            );
        }

        private void Received(Action onComplete)
        {
            waitingForResponse = false;

            // The caller's callback runs before any deferred ASAP send starts.
            onComplete.Fire();
            
            if (sendQueueASAP)
            {
                sendQueueASAP = false;
                SendQueue(sendQueueASAPCallback);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Duplicate copies are destroyed before binding or loading, so Player and manager come
            // only from the first instance.
            if (Singletons.IsRegistered<MetagameSystem>())
            {
                Destroy(gameObject);
                return;
            }

            MetagameBindings.Bind();

            DontDestroyOnLoad(gameObject);

            Assert(ClientPlayerLoader.Player != null, "ClientPlayerLoader.Player was null in MainLoading.");

            Player = ClientPlayerLoader.Player;
            manager = new MetagameManager(ClientPlayerLoader.Player);

            if (!Singletons.IsRegistered<MetagameSystem>())
            {
                Singletons.Register(this);
            }
        }
    }
}
