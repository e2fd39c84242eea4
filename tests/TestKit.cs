// Shared base of the tests: a fresh engine and services for each test, started at the Loader as play/ does.
using System.Reflection;
using Facebook.Unity;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class TestKit
{
	protected TestKit()
	{
		EngineHost.Reset();
		Advertisement.TestReady = true;
		Advertisement.TestResult = ShowResult.Finished;
		InterstitialAd.ShownCount = 0;
		FB.LoggedEvents.Clear();
		AudioListener.pause = false;
		GameController.ROUND_TIL_AD = 0;
		// A PayNextPurchase a failed test left unused (the billing stand-in has no reset of its own).
		typeof(TestStore).GetField("payNext", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	// Saves the prefs and starts the game at the Loader (which makes the services that live for the whole run).
	protected static void Boot(params (string key, object value)[] prefs)
	{
		foreach (var (key, value) in prefs)
		{
			if (value is int i) PlayerPrefs.SetInt(key, i);
			else if (value is float f) PlayerPrefs.SetFloat(key, f);
			else PlayerPrefs.SetString(key, (string)value);
		}
		Host.Start(null);
	}

	// Boots and runs until the Loader has routed to the scene; fails if it does not get there.
	protected static void BootTo(string scene, params (string key, object value)[] prefs)
	{
		Boot(prefs);
		RunUntilScene(scene);
	}

	// Runs frames until the scene is loaded (and one more, so its scripts have started).
	protected static void RunUntilScene(string scene, float maxSeconds = 10)
	{
		for (int i = 0; i < maxSeconds * 60 && EngineHost.ActiveScene != scene; i++) EngineHost.Frame();
		Assert.Equal(scene, EngineHost.ActiveScene);
		EngineHost.Frame();
	}

	// A play/ command (wait, tap, send, contact, show...); fails on a command the host could not carry out.
	protected static string Cmd(string line)
	{
		string reply = Host.Run(line);
		Assert.DoesNotMatch("^(no |bad |usage|unknown)| has no method | needs an argument", reply);
		return reply;
	}

	protected static int Int(string key) => PlayerPrefs.GetInt(key);

	// No script threw (exceptions caught by the engine or by a command).
	protected static void NoErrors() => Assert.Empty(EngineHost.Errors);
}
