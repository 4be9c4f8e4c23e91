/*
 * Periodically pushes one float to statsd as a gauge. An owning component embeds it, sets
 * ReportedValue and prefix, and runs StartReporter as a coroutine; on the server that loop sends
 * the current value every reportingInterval seconds of game time through the StatsdClientManager
 * singleton.
 */
using RalneVia;
using RalneVia.SingletonSystem;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
namespace Assets.Scripts.Utilities.Telemetry
{ 
    [Serializable]
    public class StatsdReportFloatInterval
    {
        [SerializeField] private float reportingInterval = 10.0f;
        private float reportingTime;
        [SerializeField] private string statsdSuffix;
        [NonSerialized] public float ReportedValue;
        [NonSerialized] public string prefix;
        [NonSerialized] public string suffix;
        private bool reporting = true;

        [SingletonRef]
        private StatsdClientManager statsdManager;

        public void SetReporting(bool report)
        {
            reporting = report;
        }

        public IEnumerator StartReporter()
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("Client attempted to log to statsd");
                yield break;
            }

            // The manager may register later; until this callback fills statsdManager, intervals
            // pass without sending.
            Singletons.ExternalMainInstance.Depend<StatsdClientManager>(manager => statsdManager = manager);
            while (true)
            {
                // Uses Time.time, so the interval stretches when Time.timeScale is below 1.
                reportingTime = Time.time + reportingInterval;
                while (Time.time < reportingTime)
                {
                    yield return null;
                }
                // SetReporting(false) skips sends without ending the loop; each send uses whatever
                // value the owner last stored.
                if (reporting && statsdManager != null)
                {
                    statsdManager.Gauge(prefix, statsdSuffix, suffix, ReportedValue);
                }
            }
        }
    }
}
