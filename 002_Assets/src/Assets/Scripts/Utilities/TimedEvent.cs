/*
 * Raises the inspector-wired OnEvent after time seconds, scheduled through the TimerUtility
 * singleton. The timer starts at the lifecycle point callTime picks, or only on explicit SetTimer
 * calls with None, and only when the process is an active server or client whose flag is set.
 */
namespace Assets.Scripts.Utilities
{
    using RalneVia;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.Networking;

    public class TimedEvent : DJBehaviour
    {
        public enum CallTime
        {
            None,
            Awake,
            OnEnable,
            Start
        }

        [SerializeField] private bool client;
        [SerializeField] private bool server;
        [SerializeField] private CallTime callTime;
        [SerializeField] private float time;
        [SerializeField] private UnityEvent OnEvent;

        private void RaiseOnEvent()
        {
            this.OnEvent.Invoke();
        }

        public void SetTimer()
        {
            // On a host both sides are active, so either flag is enough. With CallTime.Awake,
            // TimerUtility must already be registered, since Get runs at once.
            if((NetworkServer.active && this.server) || (NetworkClient.active && this.client))
            {
                this.Singletons.Get<TimerUtility>().SetTimer(this.time, this.RaiseOnEvent);
            }
        }

        protected override void Awake()
        {
            if (callTime == CallTime.Awake)
            {
                SetTimer();
            }
        }

        private void Start()
        {
            if (callTime == CallTime.Start)
            {
                SetTimer();
            }
        }

        /// <summary>
        /// Runs on every enable, so each re-enable schedules another timer.
        /// </summary>
        private void OnEnable()
        {
            if (callTime == CallTime.OnEnable)
            {
                SetTimer();
            }
        }

    }
}
