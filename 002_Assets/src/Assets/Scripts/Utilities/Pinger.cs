/*
 * Measures client round-trip time with UnityEngine.Networking messages. When the server starts, it
 * registers ServerPing, which echoes each PingMessage back to its sender. When the client starts,
 * it registers ClientPing. Once connected, the client runs a coroutine that sends a numbered ping
 * every interval seconds and records its send time. ClientPing matches replies to send times and
 * keeps only replies newer than the last accepted one. It feeds each round trip into a
 * RollingAverage and raises OnAveragePing with the new average.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.NetworkComms;
using RalneVia;
using RalneVia.DJLogging;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Utilities {
    public class Pinger : DJBehaviour {

        private class PingMessage : MessageBase {
            public int ID;

            public PingMessage() { }

            public PingMessage(int id) {
                ID = id;
            }

            public override void Serialize(NetworkWriter writer) {
                // Written as a packed unsigned int so small ids take fewer bytes; Deserialize
                // reverses the cast.
                writer.WritePackedUInt32((uint) ID);
            }

            public override void Deserialize(NetworkReader reader) {
                ID = (int) reader.ReadPackedUInt32();
            }
        }

        private const short MsgID = 49;
        
        [SerializeField]
        private float interval;
        [SerializeField]
        private int averageSamples;
        [SerializeField]
        private float startAverage;
        
        /// <summary>
        /// Static, so any code can read the Time.time at which the last accepted reply arrived.
        /// </summary>
        public static float LastReceivedTime { get; private set; }

        public event Action<float> OnAveragePing;

        private int currentPing;
        private int latestReceived;
        private float latestReceivedRtt;
        private RollingAverage average;
        /// <summary>
        /// Send times keyed by ping id; an entry is removed when its reply arrives.
        /// </summary>
        private Dictionary<int, float> pings = new Dictionary<int, float>();

        [SingletonRef]
        private NetworkingManager network;

        protected override void Awake() {
            base.Awake();

            GetComponent<NetworkingManager>().OnStartServerEvent.Event += HookupServer;
            GetComponent<NetworkingManager>().OnStartClientEvent += HookupClient;
        }

        private void OnDestroy() {
            if (App.Closing) {
                return;
            }

            GetComponent<NetworkingManager>().OnStartServerEvent.Event -= HookupServer;
            GetComponent<NetworkingManager>().OnStartClientEvent -= HookupClient;
        }

        private void HookupServer() {
            NetworkServer.RegisterHandler(MsgID, ServerPing);
        }

        private void HookupClient() {
            Assert(NetworkingManager.Instance != null);

            if (NetworkManager.singleton.client != null) {
                NetworkManager.singleton.client.RegisterHandler(MsgID, ClientPing);

                // Pinging begins only when the client connects, not when it starts.
                GetComponent<NetworkingManager>().OnClientConnectedEvent += () => StartCoroutine(StartPinging());
            }
        }

        private IEnumerator StartPinging() {
            average = new RollingAverage(averageSamples, startAverage);
            // Reports startAverage at once so listeners have a value before the first reply.
            OnAveragePing.Fire(startAverage);

            // The loop ends once this component is disabled or inactive, or the client is no
            // longer connected.
            while (isActiveAndEnabled && NetworkingManager.Instance != null && NetworkingManager.Instance.IsClientConnected()) {
                var id = currentPing++;
                // Time.time is scaled game time, so measured round trips also scale with
                // timeScale.
                pings.Add(id, Time.time);
                NetworkingManager.Instance.client.Send(MsgID, new PingMessage(id));
                // A realtime wait keeps the send pace independent of timeScale.
                yield return new WaitForSecondsRealtime(interval);
            }
        }

        private void ServerPing(NetworkMessage msg) {
            var ping = msg.ReadMessage<PingMessage>();
            // Sends the same message back to the sending connection only.
            NetworkServer.SendToClient(msg.conn.connectionId, MsgID, ping);
        }

        private void ClientPing(NetworkMessage msg) {
            var ping = msg.ReadMessage<PingMessage>();

            var iid = ping.ID;
            // Drops unknown ids and duplicate replies.
            if (!pings.TryGetValue(iid, out var rtt)) {
                return;
            }
            pings.Remove(iid);

            // Drops stale replies after removing their entry. If ping 6 was accepted and ping 5
            // arrives later, 5 is ignored, so every accepted sample is newer than the previous
            // one.
            if (iid <= latestReceived) {
                return;
            }

            latestReceived = iid;
            // Round trip is arrival time minus the recorded send time; sent at 10.00 and answered
            // at 10.12 gives 0.12 seconds.
            latestReceivedRtt = Time.time - rtt;
            LastReceivedTime = Time.time;
            
            average.AddSample(latestReceivedRtt);
            OnAveragePing.Fire(average.Average);
        }
    }
}
