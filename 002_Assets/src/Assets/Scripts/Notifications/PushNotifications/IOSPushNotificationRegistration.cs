/*
 * iOS registrar with no overrides, so Register only logs through the base.
 */
namespace Assets.Scripts.Notifications.PushNotifications {
    public class IOSPushNotificationRegistration : PushNotificationRegistration {
        public IOSPushNotificationRegistration() { }
    }
}
