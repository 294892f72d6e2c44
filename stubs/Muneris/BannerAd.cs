// Stand-in for Muneris banner ads (namespaces Muneris.BannerAd, Muneris.NativeUIView). Banners can be
// registered, but none is ever available: a banner request ends in IBannerAdCallback.OnBannerAdFail.
using System.Collections.Generic;
using Muneris.Common;
using Muneris.NativeUIView;
using UnityEngine;

namespace Muneris.NativeUIView
{
	public enum UIPosition
	{
		TOP_CENTER
	}
}

namespace Muneris.BannerAd
{
	public enum BannerSize
	{
		Size320x50
	}

	public static class BannerAds
	{
		private const string DefaultZone = "default";
		private static readonly HashSet<string> zones = new HashSet<string>();

		public static void RegisterBannerAd(BannerSize size)
		{
			RegisterBannerAd(DefaultZone, size);
		}

		public static void RegisterBannerAd(string zone, BannerSize size)
		{
			zones.Add(zone);
		}

		internal static bool IsRegistered(string zone)
		{
			return zones.Contains(zone);
		}

		internal static void AnswerNoAd(string zone)
		{
			foreach (IBannerAdCallback c in global::Muneris.Muneris.Callbacks<IBannerAdCallback>())
				c.OnBannerAdFail(new BannerAdEvent(), new BannerAdException("No banner ad available for " + zone));
		}
	}

	public class BannerAdView
	{
		/// <summary>
		/// In this stub, Show, Hide and Remove only write a log line. The Muneris banner view they
		/// imitate shows, hides and removes a banner on screen.
		/// </summary>
		public void Show(UIPosition position) { Debug.Log("Muneris: banner shown at " + position); }
		public void Hide() { Debug.Log("Muneris: banner hidden"); }
		public void Remove() { Debug.Log("Muneris: banner removed"); }
	}

	public class BannerAdEvent
	{
	}

	public class BannerAdResponse
	{
		public BannerAdView BannerAdView { get; private set; }
	}

	public class BannerAdException : MunerisException
	{
		public BannerAdException(string message) : base(message) { }
	}

	public interface IBannerAdCallback
	{
		void OnBannerAdInit(BannerAdEvent bannerAdEvent);
		void OnBannerAdLoad(BannerAdEvent bannerAdEvent, BannerAdResponse bannerAdResponse);
		void OnBannerAdDismiss(BannerAdEvent bannerAdEvent);
		void OnBannerAdFail(BannerAdEvent bannerAdEvent, BannerAdException e);
	}
}
