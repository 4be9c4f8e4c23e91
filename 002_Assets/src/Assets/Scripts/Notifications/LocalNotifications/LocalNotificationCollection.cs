/*
 * Asset listing the notification ids whose PlayerPrefs entries the handler blanks on Awake, using
 * each asset's name as the key.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Notifications.LocalNotifications {
    [CreateAssetMenu(fileName = "LocalNotificationCollectionId",
        menuName = "Data/LocalNotification/LocalNotificationIdCollection")]
    public class LocalNotificationCollection : DJScriptableObject {
        public LocalNotificationId[] Clearables;
    }
}
