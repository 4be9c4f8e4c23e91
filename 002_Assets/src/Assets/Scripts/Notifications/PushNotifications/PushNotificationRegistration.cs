/*
 * Base for the platform push registrars. Register only logs unless a subclass overrides it, and
 * OnPlayFabFail is the shared failure callback that logs PlayFab's error report.
 */
using RalneVia;
using PlayFab;
using UnityEngine;

namespace Assets.Scripts.Notifications.PushNotifications {
    public abstract class PushNotificationRegistration : DJBehaviour {
        /// <summary>
        /// Set at runtime by NotificationController when the first-launch prompt is shown.
        /// </summary>
        [HideInInspector] public bool PushPermissionRequested;

        protected PushNotificationRegistration() { }

        protected void OnPlayFabFail(PlayFabError error) {
            Debug.Log("In PushNotificationRegistration.OnPlayFabFail");
            Debug.Log("Failed to register PNS token : " + error.GenerateErrorReport());
        }

        public virtual void Register(string playerId) {
            Debug.Log("In PushNotificationRegistration.Register");
        }
    }
}
