// Stand-in for the Muneris SDK core (namespace Muneris): the callback registry and the messages the
// Muneris server sends. Muneris.AddCallback keeps the app's callback object; a later callback of the same
// class takes the earlier one's place (one app registers one; a game restarted in the same process, as
// in tests, registers again). Muneris.Deliver(message) is the server sending a message (what a test
// uses to make the store send credits or a text): a ProductMessage goes to IProductMessageCallback, a
// PushMessage to IPushMessageCallback, a TextMessage to ITextMessageCallback, any other Message to
// IUntypedMessagecallback.
using System.Collections.Generic;
using Muneris.PushNotification;
using Muneris.VirtualStore;
using UnityEngine;

namespace Muneris
{
	public class Muneris
	{
		private static readonly List<object> callbacks = new List<object>();

		public static void AddCallback(object callback)
		{
			callbacks.RemoveAll(c => c.GetType() == callback.GetType());
			callbacks.Add(callback);
		}

		// The registered callbacks that implement T, for the other parts of the stand-in.
		internal static List<T> Callbacks<T>()
		{
			List<T> found = new List<T>();
			foreach (object c in callbacks.ToArray())
				if (c is T)
					found.Add((T)c);
			return found;
		}

		public static void Deliver(Message message)
		{
			Debug.Log("Muneris: message received: " + message);
			if (message is ProductMessage)
				Callbacks<IProductMessageCallback>().ForEach(c => c.OnProductMessageReceive((ProductMessage)message));
			else if (message is PushMessage)
				Callbacks<IPushMessageCallback>().ForEach(c => c.OnPushMessageReceive((PushMessage)message));
			else if (message is TextMessage)
				Callbacks<ITextMessageCallback>().ForEach(c => c.OnTextMessageReceive((TextMessage)message));
			else
				Callbacks<IUntypedMessagecallback>().ForEach(c => c.OnUntypedMessageReceive(message));
		}
	}

	public interface IMunerisCallback
	{
	}

	public class Message
	{
		private readonly string text;

		public Message(string text)
		{
			this.text = text;
		}

		public override string ToString()
		{
			return text;
		}
	}
}

namespace Muneris.Common
{
	// Base of the Muneris exceptions handed to the failure callbacks.
	public class MunerisException : System.Exception
	{
		public MunerisException(string message) : base(message) { }
	}
}
