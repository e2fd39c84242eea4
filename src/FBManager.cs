/*
 * Keeps one Facebook SDK object alive across scenes, starts the SDK once, and turns game actions
 * into app events. Awake decides which copy survives and either starts initialization or activates
 * the app at once. Every method in the Events region calls Log with a fixed event name and, for
 * most of them, a dictionary of its arguments. ShareLink reads the link from Support.Instance, so
 * Support must already exist when it is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Facebook for analytics and link share. Each Log method sends one app event named for the action,
/// with its arguments as parameters. Lives for the whole run, next to Support.
/// </summary>
public class FBManager : MonoBehaviour {
	/// <summary>
	/// Set by the first copy to reach Awake; later copies see it filled.
	/// </summary>
	public static FBManager Instance { get; set; }

	private void Awake() {
		// When another copy already holds Instance, this one destroys its whole GameObject and
		// returns before touching the SDK.
		if (Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		// Initialization runs once; OnInitComplete activates the app only if it succeeded. If the
		// SDK is already up, the app is activated straight away.
		if (!FB.IsInitialized) {
			FB.Init(OnInitComplete);
		}
		else {
			FB.ActivateApp();
		}
	}

	void OnInitComplete() {
		Debug.Log("FB INIT " + FB.IsInitialized);
		if (FB.IsInitialized) {
			FB.ActivateApp();
		}
	}

	void Log(string eventName, Dictionary<string, object> parameters = null) {
		// The null is the value-to-sum argument, so events carry only their name and parameters.
		FB.LogAppEvent(eventName, null, parameters);
	}

	public void ShareLink() {
		// Logs whether the share was cancelled or, if not, its error text.
		FB.ShareLink(new Uri(Support.Instance.link_ANDROID), callback: result => {
			Debug.Log("FB SHARE " + (result.Cancelled ? "CANCELLED" : result.Error));
		});
	}

	#region Events
	public void LogCompleteLevel(int chapter, int level) {
		Log("CompleteLevel", new Dictionary<string, object> { { "chapter", chapter }, { "level", level } });
	}

	public void LogRetryTime(int chapter, int level) {
		Log("RetryLevel", new Dictionary<string, object> { { "chapter", chapter }, { "level", level } });
	}

	public void LogPassLevel(int chapter, int level, int starBefore, int retryTime) {
		Log("PassLevel", new Dictionary<string, object> { { "chapter", chapter }, { "level", level }, { "starBefore", starBefore }, { "retryTime", retryTime } });
	}

	public void LogResurection() {
		Log("Resurection");
	}

	public void LogRated(bool rated) {
		Log("Rated", new Dictionary<string, object> { { "rated", rated } });
	}

	public void LogGetRewardCompleted() {
		Log("GetRewardCompleted");
	}

	public void LogGetRewardBonus() {
		Log("GetRewardBonus");
	}

	public void LogPassTutorial(bool passed) {
		Log("PassTutorial", new Dictionary<string, object> { { "passed", passed } });
	}

	public void LogGameSession() {
		Log("GameSession");
	}

	public void LogSkipIntro() {
		Log("SkipIntro");
	}

	public void LogNotSkipIntro() {
		Log("NotSkipIntro");
	}

	public void LogPressPlayMiniGame(string miniGameName) {
		Log("PressPlayMiniGame", new Dictionary<string, object> { { "miniGame", miniGameName } });
	}

	public void LogPressPlayEndless() {
		Log("PressPlayEndless");
	}

	public void LogPressPlayStory(bool pressed) {
		Log("PressPlayStory", new Dictionary<string, object> { { "pressed", pressed } });
	}

	public void LogUpgradeChest() {
		Log("UpgradeChest");
	}

	public void LogOpenBannerAd() {
		Log("OpenBannerAd");
	}

	public void LogPurchaseBird(int index) {
		Log("PurchaseBird", new Dictionary<string, object> { { "bird", index } });
	}
	#endregion
}
