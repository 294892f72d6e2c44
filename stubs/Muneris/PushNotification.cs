// Stand-in for Muneris push notifications (namespace Muneris.PushNotification): push and text messages
// and the callbacks that receive them (delivered by Muneris.Deliver). A message's ToString() is its text.
namespace Muneris.PushNotification
{
	public class PushMessage : Message
	{
		public PushMessage(string text) : base(text) { }
	}

	public class TextMessage : Message
	{
		public TextMessage(string text) : base(text) { }
	}

	public interface IPushMessageCallback
	{
		void OnPushMessageReceive(PushMessage pushMessage);
	}

	public interface ITextMessageCallback
	{
		void OnTextMessageReceive(TextMessage textMessage);
	}

	public interface IUntypedMessagecallback
	{
		void OnUntypedMessageReceive(Message message);
	}
}
