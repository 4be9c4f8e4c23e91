/*
 * On the server, measures frames per second over each updateInterval, smooths it with a rolling
 * average seeded with the target frame rate, and hands the result to a statsd reporter.
 */
using System.Collections;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Utilities.Telemetry;

namespace Assets.Scripts.Utilities
{
    public class TickMonitor : DJBehaviour
    {
        [SerializeField] private float updateInterval;
        [SerializeField] private StatsdReportFloatInterval reporter;
        private RollingAverage averageTPS;

        private void Start()
        {
            if(NetworkServer.active)
            {
                averageTPS = new RollingAverage(5, Application.targetFrameRate);
                StartCoroutine(Tick());
                StartCoroutine(reporter.StartReporter());
            }
        }

        /// <summary>
        /// Counts end-of-frame yields until updateInterval seconds pass, then divides by the real
        /// elapsed time. Example: 31 frames over 0.52 s gives about 59.6.
        /// </summary>
        private IEnumerator Tick()
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            while (isActiveAndEnabled)
            {
                float start = Time.time;
                int ticks = 0;

                while (Time.time - start < updateInterval)
                {
                    ticks++;
                    yield return wait;
                }

                float duration = Time.time - start;
                float tps = ticks / duration;

                averageTPS.AddSample(tps);
                reporter.ReportedValue = averageTPS.Average;
            }
        }
    }
}
