/*
 * Android push registration that listens to Firebase Messaging for the device token and for
 * incoming messages. On request it sends that token to PlayFab for the given player. The token
 * arrives asynchronously, so Register does nothing until TokenReceived has fired at least once.
 * Incoming messages are only logged.
 */
using System;
using Firebase.Messaging;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Notifications.PushNotifications {
    public class AndroidPushNotificationRegistration : PushNotificationRegistration {
        private string pushToken;

        public AndroidPushNotificationRegistration() { }

        private void Start() {
            Debug.Log("In AndroidPushNotificationRegistration.Start");
            // These are static Firebase events, so OnDestroy must remove the handlers or the
            // destroyed component would keep being called.
            FirebaseMessaging.TokenReceived += OnTokenRecieved;
            FirebaseMessaging.MessageReceived += OnMessageRecieved;
        }

        private void OnDestroy() {
            FirebaseMessaging.TokenReceived -= OnTokenRecieved;
            FirebaseMessaging.MessageReceived -= OnMessageRecieved;
        }

        private void OnTokenRecieved(object sender, TokenReceivedEventArgs token) {
            Debug.Log("In AndroidPushNotificationRegistration.OnTokenRecieved");
            // Each new token replaces the previous one, and only the latest is sent on the next
            // Register.
            pushToken = token.Token;
        }

        private void OnPlayFabAndroidReg(AndroidDevicePushNotificationRegistrationResult result) {
            Debug.Log("In AndroidPushNotificationRegistration.OnPlayFabAndroidReg");
            Debug.Log("PNS Token registered with PlayFab");
        }

        public override void Register(string playerId) {
            Debug.Log("In AndroidPushNotificationRegistration.Register");
            // A call made before the token arrives returns without registering, and nothing in
            // this class retries it.
            if (String.IsNullOrEmpty(pushToken) || String.IsNullOrEmpty(playerId)) {
                return;
            }

            AndroidDevicePushNotificationRegistrationRequest request =
                new AndroidDevicePushNotificationRegistrationRequest {
                    DeviceToken = pushToken,
                    SendPushNotificationConfirmation = true,
                    ConfirmationMessage = "Push notifications registered successfully",
                };
            PlayFabClientAPI.AndroidDevicePushNotificationRegistration(
                request,
                OnPlayFabAndroidReg,
                OnPlayFabFail
            );
        }

        private void OnMessageRecieved(object sender, MessageReceivedEventArgs e) {
            Debug.Log("PlayFab : Recieved a new message from : " + e.Message.From);

            // Messages without a Notification payload log only their sender.
            if (e.Message.Notification != null) {
                Debug.Log("PlayFab: Recieved a notification");
                Debug.Log("Title : " + e.Message.Notification.Title);
                Debug.Log("Body : " + e.Message.Notification.Body);
            }
        }
    }
}
