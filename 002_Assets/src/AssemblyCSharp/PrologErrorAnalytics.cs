/*
 * Forwards log4net events to GameAnalytics as error events. Awake subscribes OnLog to
 * PL.CudlrAppender.OnDetailedLog and OnDestroy unsubscribes it. OnLog turns the event's level into
 * a GAErrorSeverity with GetSeverity. It reports the message only when that severity reaches the
 * inspector-set minimumSeverity.
 */
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.DJLogging;
using GameAnalyticsSDK;
using UnityEngine;

namespace AssemblyCSharp {
    public class PrologErrorAnalytics : DJBehaviour {
        [SerializeField]
        private GAErrorSeverity minimumSeverity;

        protected override void Awake() {
            PL.CudlrAppender.OnDetailedLog += OnLog;
        }

        private void OnLog(log4net.Core.LoggingEvent evt, string msg) {
            var severity = GetSeverity(evt.Level);
            // Compares the two enum values numerically, so the filter follows GAErrorSeverity's
            // declared order.
            if (severity >= minimumSeverity) {
                GameAnalytics.NewErrorEvent(severity, msg);
            }
        }

        private void OnDestroy() {
            PL.CudlrAppender.OnDetailedLog -= OnLog;
        }

        /// <summary>
        /// Checks thresholds from highest down, so a level between two named levels falls into the
        /// lower bucket. For example, a level above Warn but below Error maps to Warning.
        /// </summary>
        private GAErrorSeverity GetSeverity(log4net.Core.Level level) {
            if (level >= log4net.Core.Level.Fatal) {
                return GAErrorSeverity.Critical;
            }
            if (level >= log4net.Core.Level.Error) {
                return GAErrorSeverity.Error;
            }
            if (level >= log4net.Core.Level.Warn) {
                return GAErrorSeverity.Warning;
            }
            if (level >= log4net.Core.Level.Info) {
                return GAErrorSeverity.Info;
            }
            return GAErrorSeverity.Debug;
        }
    }
}
