/*
 * Base for the platform notification handlers, whose virtual operations only log until a subclass
 * overrides them. On Awake it runs up to four start-up steps in a fixed order, each behind an
 * inspector flag: clear notifications, cancel scheduled ones, blank the PlayerPrefs entries listed
 * in the collection, then register.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Notifications.LocalNotifications {
    public abstract class LocalNotificationHandler : DJBehaviour {
        [SerializeField] protected bool clearNotificationsOnAwake = true;
        [SerializeField] protected bool cancelNotificationsOnAwake = true;
        [SerializeField] protected bool clearRelevantPlayerPrefs = true;
        [SerializeField] protected bool registerOnAwake;

        [SerializeField] private LocalNotificationCollection notificationCollection;

        protected LocalNotificationHandler() { }

        protected override void Awake() {
            Debug.Log("In LocalNotificationHandler..Awake");
            base.Awake();
            if (clearNotificationsOnAwake) {
                ClearAllLocalNotifications();
            }

            if (cancelNotificationsOnAwake) {
                CancelAllLocalNotifications();
            }

            // notificationCollection must be assigned whenever this flag is on, because
            // ClearPlayerPrefs reads its Clearables directly.
            if (clearRelevantPlayerPrefs) {
                ClearPlayerPrefs();
            }

            // registerOnAwake defaults to false, so registration is opt-in while the other three
            // steps are on by default.
            if (registerOnAwake) {
                RegisterForLocalNotifications();
            }
        }

        public virtual void CancelAllLocalNotifications() {
            Debug.Log("In LocalNotificationHandler.CancelAllLocalNotifications");
        }

        public virtual void ClearAllLocalNotifications() {
            Debug.Log("In LocalNotificationHandler.ClearAllLocalNotifications");
        }

        public virtual void ScheduleLocalNotification(string message, long time,
            string correspondingNotificationId) {
            Debug.Log("In LocalNotificationHandler.ScheduleLocalNotification");
        }

        public virtual void RegisterForLocalNotifications() {
            Debug.Log("In LocalNotificationHandler.RegisterForLocalNotifications");
        }

        public virtual void CancelLocalNotification(string id) {
            Debug.Log("In LocalNotificationHandler.ClearLocalNotification");
        }

        private void ClearPlayerPrefs() {
            foreach (LocalNotificationId clearable in notificationCollection.Clearables) {
                // The keys are the asset names, so renaming a LocalNotificationId asset changes
                // which PlayerPrefs entry gets blanked.
                PlayerPrefs.SetString(clearable.name, string.Empty);
            }
        }
    }
}
