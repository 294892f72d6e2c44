// Stand-in for Muneris app events (namespace Muneris.AppEvent). A reported event is written to the log
// (this is where more apps, offers, customer support and the shop's reports end up). An event may ask
// for a banner ad (when a banner is registered under its name) or a takeover; the stand-in has neither,
// so the registered callbacks hear that nothing is available (OnBannerAdFail, or OnTakeoverRequestStart,
// OnTakeoverFail, OnTakeoveRequestEnd).
using System.Collections;
using System.Linq;
using Muneris.BannerAd;
using Muneris.Takeover;
using UnityEngine;

namespace Muneris.AppEvent
{
	public static class AppEvents
	{
		public static void Report(string eventName)
		{
			Report(eventName, null);
		}

		public static void Report(string eventName, Hashtable parameters)
		{
			string text = parameters == null ? "" : " {" + string.Join(", ", parameters.Keys.Cast<object>().Select(k => k + "=" + parameters[k])) + "}";
			Debug.Log("Muneris AppEvent: " + eventName + text);
			if (BannerAds.IsRegistered(eventName))
				BannerAds.AnswerNoAd(eventName);
			else
				Takeovers.AnswerNoTakeover(eventName);
		}
	}
}
