using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Utilities.CustomYields
{
    /// <summary>
    /// Waits until the event has fired (at once if it already has).
    /// </summary>
    public class WaitForOneTimeEvent : CustomYieldInstruction
    {
        private readonly OneTimeEvent oneTimeEvent;

        public WaitForOneTimeEvent(OneTimeEvent oneTimeEvent)
        {
            this.oneTimeEvent = oneTimeEvent;
        }

        public override bool keepWaiting
        {
            get { return !oneTimeEvent.Fired; }
        }
    }

    /// <summary>
    /// Waits until the event has fired (at once if it already has).
    /// </summary>
    public class WaitForOneTimeEvent<T> : CustomYieldInstruction
    {
        private readonly OneTimeEvent<T> oneTimeEvent;

        public WaitForOneTimeEvent(OneTimeEvent<T> oneTimeEvent)
        {
            this.oneTimeEvent = oneTimeEvent;
        }

        public override bool keepWaiting
        {
            get { return !oneTimeEvent.Fired; }
        }
    }
}
