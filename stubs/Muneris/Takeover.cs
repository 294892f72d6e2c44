// Stand-in for Muneris takeovers (namespace Muneris.Takeover): full-screen offers, featured ads and more
// apps. None is ever available: CheckAvailability answers a count of 0, and a takeover asked for by an
// app event ends in ITakeoverCallback.OnTakeoverFail.
using Muneris.Common;

namespace Muneris.Takeover
{
	public static class Takeovers
	{
		public static bool ShowBuiltinUI { get; set; }

		public static TakeoverAvailability CheckAvailability(string eventName)
		{
			return new TakeoverAvailability(0);
		}

		internal static void AnswerNoTakeover(string eventName)
		{
			TakeoverEvent e = new TakeoverEvent(eventName);
			foreach (ITakeoverCallback c in global::Muneris.Muneris.Callbacks<ITakeoverCallback>())
			{
				c.OnTakeoverRequestStart(e);
				c.OnTakeoverFail(e, new TakeoverException("No takeover available for " + eventName));
				c.OnTakeoveRequestEnd(e);
			}
		}
	}

	public class TakeoverAvailability
	{
		public TakeoverAvailability(int? availableCount)
		{
			AvailableCount = availableCount;
		}

		public int? AvailableCount { get; private set; }
	}

	public class TakeoverEvent
	{
		public TakeoverEvent(string eventName)
		{
			Event = eventName;
		}

		public string Event { get; private set; }
	}

	public class TakeoverException : MunerisException
	{
		public TakeoverException(string message) : base(message) { }
	}

	public interface ITakeoverCallback
	{
		void OnTakeoverRequestStart(TakeoverEvent takeoverEvent);
		void OnTakeoverLoaded(TakeoverEvent takeoverEvent);
		void OnTakeoverDismiss(TakeoverEvent takeoverEvent);
		void OnTakeoverFail(TakeoverEvent takeoverEvent, TakeoverException exception);
		void OnTakeoveRequestEnd(TakeoverEvent takeoverEvent);
	}
}
