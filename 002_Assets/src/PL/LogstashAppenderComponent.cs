/*
 * Creates the UDP log appender in Init only on a PlayFab server; everywhere else Appender stays
 * null.
 */
using Assets.Scripts.PlayFab;
using UnityEngine;

namespace PL
{
    public class LogstashAppenderComponent : AppenderComponent
    {
        private LogstashAppender appender;

        public override log4net.Appender.IAppender Appender
        {
			get { return appender; }
        }

        public override void Init()
        {
            var settings = PlayFabServerSettings.Instance;

            if (!settings.IsPlayFabServer)
            {
                return;
            }

            appender = new LogstashAppender(settings);
        }
    }
}
