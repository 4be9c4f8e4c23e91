/*
 * In debug builds only, schedules one test notification at Start for timeBeforeMessage seconds
 * later. The controller drops a value of zero or less.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Notifications.LocalNotifications {
    public class LocalNotificationTest : DJBehaviour {
        [SerializeField] private long timeBeforeMessage;

        [ComponentRef] private NotificationController notificationController;

        private void Start() {
            if (Debug.isDebugBuild) {
                notificationController.ScheduleLocalNotification("Test Local Notification", timeBeforeMessage, string.Empty);
            }
        }
    }
}
