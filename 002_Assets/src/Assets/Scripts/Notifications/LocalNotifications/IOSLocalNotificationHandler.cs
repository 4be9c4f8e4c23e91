/*
 * iOS handler with no overrides, so every call only logs through the base class.
 */
namespace Assets.Scripts.Notifications.LocalNotifications {
    public class IOSLocalNotificationHandler : LocalNotificationHandler {
        public IOSLocalNotificationHandler() { }
    }
}
