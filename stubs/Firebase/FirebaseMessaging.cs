// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): keeps its subscribers and never raises, as no push service is reached.
using System;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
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
