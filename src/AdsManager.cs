/*
 * Runs banner and interstitial ads through Google Mobile Ads and rewarded video through Unity Ads,
 * from a singleton set in Awake. SetAdmobID takes the AdMob IDs, or the ones it saved in
 * PlayerPrefs on an earlier call, and stores them in the Android fields. InitAdmobAd then copies
 * those fields into bannerID and fullBannerID and requests both ad types. Most show and request
 * methods return at once when the PlayerPrefs key "Ads" is 1. A closed interstitial is replaced by
 * a fresh request, and a rewarded result goes either to Support or to GameController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour {
	public static AdsManager Instance { get; set; }

	/// <summary>
	/// Only the first instance becomes Instance and starts Unity Ads; any later copy stays in the
	/// scene but is never assigned to Instance.
	/// </summary>
	private void Awake() {
		if (Instance == null) {
			Instance = this;
			InitUnityAd();
		}
	}
	[SerializeField] string unityAdIOS, unityAdAndroid, admobInterstitialAdID_ANDROID, admobInterstitialAdID_IOS, admobBannerID_ANDROID, admobBannerID_IOS;
	BannerView bannerView;
	InterstitialAd interstitial;

	public string bannerID = string.Empty, fullBannerID = string.Empty;
	/// <summary>
	/// Works once: after a banner or interstitial exists, every later call returns. adCount must be
	/// three integers joined by dashes, e.g. "3-5-7" stores 3, 5 and 7 in InterstitialAdCount1 to
	/// 3; fewer parts or a non-number throws after the IDs are saved but before any ad is created.
	/// Only the Android ID fields are written, and InitAdmobAd reads those on every platform.
	/// </summary>
	public void SetAdmobID(string banner, string interstitial, string adCount) {
		if (bannerView != null || this.interstitial != null) {
			return;
		}
		if (string.IsNullOrEmpty(banner) && string.IsNullOrEmpty(interstitial)) {
			banner = PlayerPrefs.GetString("LastBannerID", "noid");
			interstitial = PlayerPrefs.GetString("LastInterstitialID", "noid");
			Debug.Log("NULL: " + banner + "   " + interstitial);
			// When both IDs come in empty and either saved ID is missing, the method stops without
			// creating any ad.
			if (banner.Equals("noid") || interstitial.Equals("noid")) {
				Debug.Log("NOID");
				return;
			}
		}
		else {
			PlayerPrefs.SetString("LastBannerID", banner);
			PlayerPrefs.SetString("LastInterstitialID", interstitial);
			string[] counts = adCount.Split('-');
			PlayerPrefs.SetInt("InterstitialAdCount1", int.Parse(counts[0]));
			PlayerPrefs.SetInt("InterstitialAdCount2", int.Parse(counts[1]));
			PlayerPrefs.SetInt("InterstitialAdCount3", int.Parse(counts[2]));
		}
		admobBannerID_ANDROID = banner;
		admobInterstitialAdID_ANDROID = interstitial;
		InitUnityAd();
		Debug.Log("SET: " + banner + "  ;:;  " + interstitial + "    count: "+adCount);
		InitAdmobAd();
	}

	public void InitUnityAd() {
		if (!Advertisement.isInitialized) {
			// Passes unityAdAndroid on every platform; the second argument turns test mode off.
			Advertisement.Initialize(unityAdAndroid, false);
		}
	}

	public void InitAdmobAd() { 
		// A stored "Ads" value of 1 turns ads off, and the same check guards most public methods,
		// so calling them afterwards does nothing.
		if (PlayerPrefs.GetInt("Ads", 0) == 1) {
			Debug.Log("nO ADS enabled");
			return;
		}
		bannerID = admobBannerID_ANDROID;
			fullBannerID = admobInterstitialAdID_ANDROID;
		
		

		// Both requests read the IDs copied just above, so this order must stay after the
		// assignments.
		RequestInterstitialAd();
		RequestBanner();

	}

	public void HideBanner() {
		Debug.Log("Hiide Banner");
		if (PlayerPrefs.GetInt("Ads", 0) == 1) {
			return;
		}
		if(bannerView != null) {
			bannerView.Hide();
		}
	}

	public void ShowBanner() {
		
		if (PlayerPrefs.GetInt("Ads", 0) == 1) {
			return;
		}

		try {
			Debug.Log("ShowBanner"); 
			if (bannerView != null) {
				bannerView.Show();
			}
		}
		catch {
			Debug.Log("ShowBanner ERROR");
		}

	}

	AdRequest CreateAdRequest() {
		return new AdRequest.Builder().Build();
	}

	public void RequestBanner() {
		Debug.Log("REQEST BANNER");
		if (PlayerPrefs.GetInt("Ads", 0) == 1) {
			return;
		}
		// Each call creates a new BannerView; because the loaded handler calls ShowBanner, the
		// banner appears as soon as it loads.
		bannerView = new BannerView(bannerID, AdSize.SmartBanner, AdPosition.Bottom);
		// Called when an ad request has successfully loaded.
		bannerView.OnAdLoaded += BannerView_OnAdLoaded;
		// Called when the ad is opened.
		bannerView.OnAdOpening += BannerView_OnAdOpening;
		// Called when an ad request failed to load.
		bannerView.OnAdFailedToLoad += BannerView_OnFailToLoad; 

		// Load the banner with the request.
		bannerView.LoadAd(CreateAdRequest());
	}
	private void BannerView_OnFailToLoad(object sender, System.EventArgs e) {
		Debug.Log("FAILED TO LOAD");
	}

	private void BannerView_OnAdOpening(object sender, System.EventArgs e) {
		Debug.Log("OPEN BANNER AD");
		// Reports each banner opening to FBManager.
		FBManager.Instance.LogOpenBannerAd();
	}

	private void BannerView_OnAdLoaded(object sender, System.EventArgs e) {
		Debug.Log("LOADED");
		ShowBanner();
	}			 
	void RequestInterstitialAd() {
		if (PlayerPrefs.GetInt("Ads", 0) == 1) {
			return;
		}

		// Loading starts immediately; ShowIntersititalAd only shows it once IsLoaded is true.
		interstitial = new InterstitialAd(fullBannerID);
		interstitial.OnAdFailedToLoad += Interstitial_OnAdFailedToLoad;
		interstitial.OnAdLoaded += Interstitial_OnAdLoaded;
		interstitial.OnAdClosed += Interstitial_OnAdClosed;
		// create empty ad request
		interstitial.LoadAd(CreateAdRequest());
	}

	private void Interstitial_OnAdClosed(object sender, System.EventArgs e) {
		Debug.Log("ON INTERAD CLOSE");
		// An interstitial is single use: destroys the shown one and loads a new one so the next
		// ShowIntersititalAd call has an ad ready.
		interstitial.Destroy();
		RequestInterstitialAd();
	}

	private void Interstitial_OnAdLoaded(object sender, System.EventArgs e) {
		Debug.Log("ON LOAD INTERSTITIAL AD");
	}

	private void Interstitial_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
		Debug.Log("FAILED TO LOAD INTERSTITIAL AD");
	}

	public void ShowIntersititalAd() {
		if (PlayerPrefs.GetInt("Ads", 0) == 1) {
			return;
		}

		if (interstitial == null) {
			return;
		}
		// An ad that has not loaded yet is skipped with no retry; LoadInterstitialAd can request
		// it again.
		if (interstitial.IsLoaded()) {
			Debug.Log("SHOW FULL VIDEO");
			interstitial.Show();
		}

	}

	public void LoadInterstitialAd() {
		if (PlayerPrefs.GetInt("Ads", 0) == 1) {
			return;
		}
		if (interstitial == null) {
			return;
		}

		// Reuses the current interstitial object and reloads only when it is not loaded, e.g.
		// after a failed load.
		if (!interstitial.IsLoaded()) {
			Debug.Log("LOAD INTERSTITIAL");
			interstitial.LoadAd(CreateAdRequest());
		}
	}

	/// <summary>
	/// Only Finished grants the reward via Support; Failed and Skipped give nothing and just
	/// re-enable the retry and home buttons.
	/// </summary>
	void HandleAdResult(ShowResult result) {
		switch (result) {
			case ShowResult.Finished:
				DoneShowAds();

				break;
			case ShowResult.Failed:
				Debug.Log("FAIL");
				if(GameController.Instance != null) {
					GameController.Instance.SetCanClickRetryAndHomeButton();
				}
				
				break;
			case ShowResult.Skipped:
				Debug.Log("FAIL");
				if (GameController.Instance != null) {
					GameController.Instance.SetCanClickRetryAndHomeButton();
				}
				break;
		}
	}

	void DoneShowAds() {
		Support.Instance.OnRewardedAd();
	}


	/// <summary>
	/// Freezes the game during a Unity ad: keeps the old time scale, sets it to 0, waits one frame
	/// so isShowing can update, loops until the ad closes, then restores the saved scale.
	/// </summary>
	IEnumerator WaitForAd() {
		float currentTimeScale = Time.timeScale;
		Time.timeScale = 0f;

		yield return null;

		while (Advertisement.isShowing)
			yield return null;

		Time.timeScale = currentTimeScale;
	}

	public void ShowRewardedAd() {
		// With no argument IsReady checks the default placement, while Show asks for
		// "rewardedVideo"; when nothing is ready, nothing happens.
		if (Advertisement.IsReady()) {
			var options = new ShowOptions { resultCallback = HandleAdResult };
			Advertisement.Show("rewardedVideo", options);
		}
	}
	/// <summary>
	/// Reports whether a Unity ad is ready, not whether the SDK was initialized.
	/// </summary>
	public bool IsAdInit() {
		return Advertisement.IsReady();
	}
}
