/*
 * Empty asset whose name serves as a PlayerPrefs key for a notification id.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Notifications.LocalNotifications {
    [CreateAssetMenu(fileName = "LocalNotificationId", menuName = "Data/LocalNotification/LocalNotificationId")]
    public class LocalNotificationId : DJScriptableObject { }
}
