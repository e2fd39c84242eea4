// Stand-in for AdMob (GoogleMobileAds.Api): a banner loads and keeps a shown/hidden flag; an interstitial loads and closes when shown, and is single use: once shown or destroyed it loads no more, so each ad needs a new one.
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class BannerView
	{
		// The last banner made, for a run or a test to look at.
		public static BannerView Last { get; private set; }

		public bool IsShown { get; private set; }

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			Last = this;
		}

		public void LoadAd(AdRequest request)
		{
			if (OnAdLoaded != null)
				OnAdLoaded(this, EventArgs.Empty);
		}

		public void Show() { IsShown = true; }
		public void Hide() { IsShown = false; }
	}

	public class InterstitialAd
	{
		// How many interstitials were shown in this run.
		public static int ShownCount { get; set; }

		bool loaded, used;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request)
		{
			if (used)
			{
				if (OnAdFailedToLoad != null)
					OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
				return;
			}
			loaded = true;
			if (OnAdLoaded != null)
				OnAdLoaded(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if (!loaded)
				return;
			loaded = false;
			used = true;
			ShownCount++;
			UnityEngine.Debug.Log("ADMOB INTERSTITIAL SHOWN");
			if (OnAdClosed != null)
				OnAdClosed(this, EventArgs.Empty);
		}

		public void Destroy() { loaded = false; used = true; }
	}
}
