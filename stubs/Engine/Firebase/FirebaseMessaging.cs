// Stand-in for Firebase Cloud Messaging: no token and no message arrive unless a test raises one.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		/// <summary>
		/// Exists only in this stub: Firebase raises TokenReceived itself, and here handlers run at
		/// once with a null sender.
		/// </summary>
		public static void RaiseTokenReceived(string token)
		{
			TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
		}

		public static void RaiseMessageReceived(FirebaseMessage message)
		{
			MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));
		}
	}

	public class FirebaseMessage
	{
		public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
		public string From { get; set; }
		public bool NotificationOpened { get; set; }
	}

	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; }

		public TokenReceivedEventArgs(string token)
		{
			Token = token;
		}
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; }

		public MessageReceivedEventArgs(FirebaseMessage message)
		{
			Message = message;
		}
	}
}
