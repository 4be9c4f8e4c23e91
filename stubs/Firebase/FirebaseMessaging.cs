// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the device's registration token (one per device, made from its id)
// is handed to each TokenReceived subscriber as it subscribes, as the SDK hands a token it already holds; no push service is
// reached, so MessageReceived keeps its subscribers and is never raised.
using System;
using UnityEngine;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		static EventHandler<TokenReceivedEventArgs> tokenReceived;

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				tokenReceived += value;
				// The handler is called during subscription, with a token built from the device
				// id. The SDK delivers tokens that FCM issues.
				value?.Invoke(null, new TokenReceivedEventArgs("fcm-" + SystemInfo.deviceUniqueIdentifier));
			}
			remove { tokenReceived -= value; }
		}

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public TokenReceivedEventArgs(string token) { Token = token; }
		public string Token { get; private set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
		public FirebaseMessage Message { get; private set; }
	}

	public sealed class FirebaseMessage
	{
		public string From { get; set; }
		public FirebaseNotification Notification { get; set; }
	}

	public sealed class FirebaseNotification
	{
		public string Title { get; set; }
		public string Body { get; set; }
	}
}
