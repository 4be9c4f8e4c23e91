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
        [SerializeField] private int statsdMaxUdpSize;
        protected override void Awake()
        {
            base.Awake();
            Singletons.Register<StatsdClientManager>(this);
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
        }
    }
}
