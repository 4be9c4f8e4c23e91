/*
 * Formats named float gauges in the statsd text format and sends them over UDP to a configured
 * host and port. It registers itself as a singleton in Awake so reporters can find it, opens the
 * UDP client on the first send, and on destroy unregisters and closes the socket.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.Utilities.Telemetry
{
    public class StatsdClientManager : DJBehaviour, Singleton
    {
        [SerializeField] private string statsdHostname;
        [SerializeField] private int statsdPort;
        [SerializeField] private string statsdPrefix;
        [SerializeField] private bool statsdTcp;
        /// <summary>
        /// Upper bound in bytes for one encoded metric line; longer lines are dropped, not split.
        /// </summary>
        [SerializeField] private int statsdMaxUdpSize;
        private UdpClient client;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register<StatsdClientManager>(this);
        }

        /// <summary>
        /// Sends a gauge, named by the prefix and the given parts, to the statsd daemon.
        /// </summary>
        public void Gauge(string prefix, string name, string suffix, float value)
        {
            // Null or empty parts are skipped and dots in prefix become dashes. Example:
            // statsdPrefix game, prefix 2, name ping and no suffix give game.2.ping, sent as
            // game.2.ping:42.5|g.
            string metric = string.Join(".", new[] { statsdPrefix, string.IsNullOrEmpty(prefix) ? null : DotCleanup(prefix), name, suffix }.Where(part => !string.IsNullOrEmpty(part)));
            // Invariant culture keeps the decimal point a dot whatever the machine locale.
            byte[] line = Encoding.ASCII.GetBytes(metric + ":" + value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|g");
            if (line.Length > statsdMaxUdpSize)
            {
                LogWarning("Statsd metric % is longer than % bytes", metric, statsdMaxUdpSize);
                return;
            }
            // Socket and disposal errors are logged and the sample is lost, so an unreachable
            // daemon never throws into game code.
            try
            {
                if (client == null)
                {
                    client = new UdpClient();
                }
                client.Send(line, line.Length, statsdHostname, statsdPort);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                LogWarning("Unable to send to statsd: %", e.Message);
            }
        }

        /// <summary>
        /// Remove all '.'es in Strings which get passed to Statsd.
        /// </summary>
        private string DotCleanup(string str)
        {
            if (str == null) { return "null"; }
            str = str.Replace(".", "-");
            return str;
        }
        private void OnDestroy()
        {
            Singletons.Remove<StatsdClientManager>();
            if (client != null)
            {
                client.Close();
            }
        }
    }
}
