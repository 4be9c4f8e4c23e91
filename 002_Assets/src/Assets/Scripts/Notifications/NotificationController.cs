/*
 * Singleton entry point for notifications that forwards local-notification calls to a handler and
 * drives push registration. On first launch it shows a native two-button prompt and stores the
 * answer in PlayerPrefs. On each PlayFab login it registers for push only if that stored answer
 * was yes. The handler and the registrar are both taken from this GameObject as their Android
 * types, so those components must be on it.
 */
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.NativePopUps;
using Assets.Scripts.Notifications.LocalNotifications;
using Assets.Scripts.Notifications.PushNotifications;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Notifications {
    public class NotificationController : DJBehaviour, Singleton {
        /// <summary>
        /// The PlayerPrefs flags use 0 for yes and 1 for no, so the default passed to each GetInt
        /// decides what a missing key means.
        /// </summary>
        private const int TRUE = 0;
        private const int FALSE = 1;

        [SerializeField] private ContentId acceptButtonMessage;
        [SerializeField] private ContentId declineButtonMessage;

        [SerializeField] private ContentId promptTitle;
        [SerializeField] private ContentId promptBody;

        [SerializeField] private LocalizationManager localizationManager;
        private LocalNotificationHandler localNotificationHandler;
        private string prefFirstLaunchKey = "FirstLaunch";
        private string prefRegisterForPushKey = "RegisterForPushNotifications";

        private PushNotificationRegistration pushNotificationRegistrater;

        public NotificationController() { }

        protected override void Awake() {
            Debug.Log("In NotificationController.Awake");
            base.Awake();
            Singletons.Register(this);
            Singletons.Depend<PlayerLogin>(delegate(PlayerLogin login) {
                login.OnLogin += OnPlayFabLogin;
            });
            localNotificationHandler = GetComponent<AndroidLocalNotificationHandler>();
            pushNotificationRegistrater = GetComponent<AndroidPushNotificationRegistration>();
        }

        private void Start() {
            Debug.Log("In NotificationController.Start");
            // A missing key reads as 0, so the prompt appears only on the first launch. The key is
            // set to 1 before the prompt opens, so quitting mid-prompt does not bring it back.
            if (PlayerPrefs.GetInt(prefFirstLaunchKey, TRUE) == TRUE) {
                PlayerPrefs.SetInt(prefFirstLaunchKey, FALSE);
                SetUpPushNotificationPrompt();
                // Set as soon as the prompt is shown, before any answer arrives.
                pushNotificationRegistrater.PushPermissionRequested = true;
            }
        }

        private void OnPlayFabLogin(LoginResult result) {
            Debug.Log("In NotificationController.OnPlayFabLogin");
            // A missing key reads as 1, so a player who never answered is not registered. A login
            // that arrives before the first-launch answer also skips registration.
            if (PlayerPrefs.GetInt(prefRegisterForPushKey, FALSE) == TRUE) {
                pushNotificationRegistrater.Register(result.PlayFabId);
            }
        }

        private void SetUpPushNotificationPrompt() {
            Debug.Log("In NotificationController.SetUpPushNotificationPrompt");
            string acceptText = localizationManager.GetLocalizedTextString(acceptButtonMessage);
            string declineText = localizationManager.GetLocalizedTextString(declineButtonMessage);

            string titleText = localizationManager.GetLocalizedTextString(promptTitle);
            string messageText = localizationManager.GetLocalizedTextString(promptBody);

            // The answer comes back by name to a method on this GameObject; nameof keeps that
            // string in step with NativePopUpCallback.
            NativePopUp.CallAlertWithMultipleButtons(titleText, messageText, acceptText, declineText, gameObject,
                nameof(NativePopUpCallback));
        }

        private void NativePopUpCallback(string recievedMessage) {
            Debug.Log("In NotificationController.NativePopUpCallback");
            // Only the exact positive reply counts as acceptance. Any other string is stored as 1
            // and recorded as a refusal.
            if (recievedMessage == NativePopUp.PositiveFeedback) {
                PlayerPrefs.SetInt(prefRegisterForPushKey, TRUE);
                Singletons.Get<BIManager>().RecordPushNotificationAnswer(true);
            }
            else {
                PlayerPrefs.SetInt(prefRegisterForPushKey, FALSE);
                Singletons.Get<BIManager>().RecordPushNotificationAnswer(false);
            }
        }

        public void ScheduleLocalNotification(string message, long time, string notificationId) {
            // Zero or negative delays are dropped silently, because the handler adds the delay in
            // seconds to the current time.
            if (time <= 0) {
                return;
            }

            Debug.Log("In NotificationController.ScheduleLocalNotification");
            localNotificationHandler.ScheduleLocalNotification(message, time, notificationId);
        }

        public void ClearAllLocalNotifications() {
            Debug.Log("In NotificationController.ClearAllLocalNotifications");
            localNotificationHandler.ClearAllLocalNotifications();
        }

        public void CancelLocalNotification(string id) {
            Debug.Log("In NotificationController.CancelLocalNotification");
            localNotificationHandler.CancelLocalNotification(id);
        }

        public void CancelAllLocalNotifications() {
            Debug.Log("In NotificationController.CancelAllLocalNotifications");
            localNotificationHandler.CancelAllLocalNotifications();
        }

        private void OnDestroy() {
            Debug.Log("In NotificationController.OnDestroy");
            // The singleton entry is removed only while the app keeps running; during shutdown it
            // is left in place.
            if (!App.Closing) {
                Singletons.Remove<NotificationController>();
            }
        }
    }
}
