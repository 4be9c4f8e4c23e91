/*
 * Measures each player's round-trip latency from the server and reports it to statsd. Once the
 * team is set on the server, Pinger sends a fresh random id to clients every pingFrequency seconds
 * and stores the send time in pingTracker. The client's RpcPingClient answers with CmdPingServer,
 * and the server turns the elapsed time into a rolling average reported in milliseconds. Stale ids
 * are dropped when a later reply arrives, and match end sets enabled to false.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Utilities.Telemetry
{
    public class ReportClientPing : DJNetworkBehaviour
    {

        [SerializeField] private StatsdReportFloatInterval reporter;
        /// <summary>
        /// Seconds after which an unanswered ping id is discarded.
        /// </summary>
        [SerializeField] private float pingTimeout; 
        [SerializeField] private float pingFrequency;

        [ComponentRef]
        private Team team;

        /// <summary>
        /// Maps each outstanding ping id to its unscaled send time; written only on the server.
        /// </summary>
        private Dictionary<int, float> pingTracker = new Dictionary<int, float>();

        private RollingAverage ping = new RollingAverage(5, 0.0f);
        private bool pinging = true;
        private NetworkConnection playerConnection;

        /// <summary>
        /// Scratch list reused on each reply, because pingTracker cannot be changed while it is
        /// being enumerated.
        /// </summary>
        private List<int> toRemovePings = new List<int>();

        private static int kRpcRpcPingClient;
        private static int kCmdCmdPingServer;

        /// <summary>
        /// Clients return at once; all setup is server-side. Using the team id as the reporter
        /// prefix gives each team its own metric name.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (!NetworkServer.active) { return; }

            //Might as well do this while we can here
            team.OnTeamSet.Event += id => 
            {
                reporter.prefix = id.ToString();
                StartCoroutine(reporter.StartReporter());

                StartCoroutine(Pinger(pingFrequency));
            };

            Singletons.Depend<GameLifeCycle>(lc =>
            {
                lc.OnMatchEnd.Event += t =>
                {
                    enabled = false;
                };
            });
        }

        //RPC pair to test latency from the server
        [ClientRpc]
        private void RpcPingClient(int id)
        {
            // The client only echoes the id back, so all timing uses the server's clock and the
            // two clocks never need to agree.
            CmdPingServer(id);
        }

        [Command]
        private void CmdPingServer(int id)
        {
            float time;
            // An id can be unknown because it timed out and was pruned, or because its reply was
            // already handled.
            if (!pingTracker.TryGetValue(id, out time))
            {
                LogInfo("Unknown ping ID % on player %. % pings are known for this player.", id, GetComponent<PlayerReference>().Player.name, pingTracker.Count);
                return;
            }

            // Example: sent at 12.30 s and answered at 12.38 s gives a 0.08 s sample; unscaled
            // time keeps Time.timeScale out of it, and the average times 1000 is reported in
            // milliseconds.
            ping.AddSample(Time.unscaledTime - time);
            reporter.ReportedValue = ping.Average * 1000f;

            pingTracker.Remove(id);
            // Pruning happens only here, so while no replies arrive, stale ids stay in the
            // tracker.
            toRemovePings.Clear();
            //Clear out old pings
            foreach(var entry in pingTracker.Where(entry => Time.unscaledTime - entry.Value > pingTimeout))
            {
                toRemovePings.Add(entry.Key);
            }

            foreach(int key in toRemovePings)
            {
                pingTracker.Remove(key);
            }
        }

        private void Start()
        {
        }

        /// <summary>
        /// Loops while pinging is true; ids are drawn from 1 to 9,999,999 and redrawn until unused,
        /// so no two outstanding pings share an id.
        /// </summary>
        private IEnumerator Pinger(float frequency)
        {
            if(!NetworkServer.active) { yield break; }

            WaitForSeconds seconds = new WaitForSeconds(frequency);
            while(pinging)
            {
                int newId;
                do
                {
                    newId = UnityEngine.Random.Range(1, 10000000);
                } while (pingTracker.ContainsKey(newId));

                pingTracker[newId] = Time.unscaledTime; //Cache time to calc

                RpcPingClient(newId);

                yield return seconds;
            }
        }

        protected static void InvokeCmdCmdPingServer(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                UnityEngine.Debug.LogError("Command CmdPingServer called on client.");
                return;
            }
            ((ReportClientPing)obj).CmdPingServer((int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// On a host, where this instance is also the server, the command runs directly; otherwise
        /// it is written as header, message type, hash key, network id and packed id, the order
        /// InvokeCmdCmdPingServer reads.
        /// </summary>
        public void CallCmdPingServer(int id)
        {
            if (!NetworkClient.active)
            {
                UnityEngine.Debug.LogError("Command function CmdPingServer called on server.");
                return;
            }
            if (isServer)
            {
                CmdPingServer(id);
                return;
            }
            NetworkWriter commandWriter = new NetworkWriter();
            commandWriter.Write((short)0);
            commandWriter.Write(MsgType.Command);
            commandWriter.WritePackedUInt32((uint)kCmdCmdPingServer);
            commandWriter.Write(GetComponent<NetworkIdentity>().netId);
            commandWriter.WritePackedUInt32((uint)id);
            SendCommandInternal(commandWriter, 0, "CmdPingServer");
        }

        protected static void InvokeRpcRpcPingClient(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                UnityEngine.Debug.LogError("RPC RpcPingClient called on server.");
                return;
            }
            ((ReportClientPing)obj).RpcPingClient((int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Writes the id in the same layout InvokeRpcRpcPingClient reads back.
        /// </summary>
        public void CallRpcPingClient(int id)
        {
            if (!NetworkServer.active)
            {
                UnityEngine.Debug.LogError("RPC Function RpcPingClient called on client.");
                return;
            }
            NetworkWriter rpcWriter = new NetworkWriter();
            rpcWriter.Write((short)0);
            rpcWriter.Write(MsgType.Rpc);
            rpcWriter.WritePackedUInt32((uint)kRpcRpcPingClient);
            rpcWriter.Write(GetComponent<NetworkIdentity>().netId);
            rpcWriter.WritePackedUInt32((uint)id);
            SendRPCInternal(rpcWriter, 0, "RpcPingClient");
        }

        /// <summary>
        /// Registers both handlers under their hash keys so incoming command and RPC messages for
        /// this type are routed to them.
        /// </summary>
        static ReportClientPing()
        {
            kCmdCmdPingServer = -554727738;
            NetworkBehaviour.RegisterCommandDelegate(typeof(ReportClientPing), kCmdCmdPingServer, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdPingServer));
            kRpcRpcPingClient = 1152129956;
            NetworkBehaviour.RegisterRpcDelegate(typeof(ReportClientPing), kRpcRpcPingClient, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcPingClient));
            NetworkCRC.RegisterBehaviour("ReportClientPing", 0);
        }

        /// <summary>
        /// No synced variables here, so both hooks only defer to the base class.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
