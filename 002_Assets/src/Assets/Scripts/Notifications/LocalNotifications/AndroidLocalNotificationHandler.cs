/*
 * Android local-notification handler that passes scheduling, cancelling and clearing to the native
 * plugin's NotificationService. It also keeps PlayerPrefs entries that map caller-chosen keys to
 * the ids the service returns. Each schedule call builds one non-repeating notification that fires
 * a given number of seconds from now.
 */
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Assets.Scripts.Notifications.LocalNotifications {
    public class AndroidLocalNotificationHandler : LocalNotificationHandler {
        public AndroidLocalNotificationHandler() { }

        protected override void Awake() {
            base.Awake();
        }

        public override void CancelLocalNotification(string id) {
            NPBinding.NotificationService.CancelLocalNotification(id);
            // The same string serves as the service's notification id and as the PlayerPrefs key.
            // The entry is set to an empty string rather than deleted.
            PlayerPrefs.SetString(id, string.Empty);
        }

        public override void CancelAllLocalNotifications() {
            Debug.Log("In AndroidLocalNotificationHandler.CancelAllLocalNotifications");
            NPBinding.NotificationService.CancelAllLocalNotification();
        }

        public override void ClearAllLocalNotifications() {
            Debug.Log("In AndroidLocalNotificationHandler.ClearAllLocalNotifications");
            NPBinding.NotificationService.ClearNotifications();
        }

        public override void ScheduleLocalNotification(string message, long time,
            string correspondingNotificationId) {
            Debug.Log("In AndroidLocalNotificationHandler.ScheduleLocalNotification");
            string notificationId = NPBinding.NotificationService.ScheduleLocalNotification(CreatNotification(message, time));
            // The id returned by the service is stored only when the caller passes a key, so a
            // later lookup under that key can find it. The debug test passes an empty key, so
            // nothing is stored for it.
            if (!StringExtensions.IsNullOrEmpty(correspondingNotificationId)) {
                PlayerPrefs.SetString(correspondingNotificationId, notificationId);
            }
        }

        private CrossPlatformNotification CreatNotification(string message, long time) {
            CrossPlatformNotification.AndroidSpecificProperties androidSpecificProperties =
                new CrossPlatformNotification.AndroidSpecificProperties();
            androidSpecificProperties.ContentTitle = "Helium";
            androidSpecificProperties.LargeIcon = "GameIcon.png";

            CrossPlatformNotification singleClockCalendarTypeDate = new CrossPlatformNotification {
                AlertBody = message,
                FireDate = System.DateTime.Now.AddSeconds(time),
                RepeatInterval = eNotificationRepeatInterval.NONE,
                SoundName = "Notification.mp3",
                AndroidProperties = androidSpecificProperties
            };
            return singleClockCalendarTypeDate;
        }
    }
}
