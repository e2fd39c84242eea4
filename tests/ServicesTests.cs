// Ads, analytics and purchase routing with the billing stand-in set to pay by the test.
using System.Linq;
using Facebook.Unity;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class ServicesTests : TestKit
{
	// Boots to the Menu, or through it (Loading) to another scene; panel >= 0 opens that menu panel as its button does.
	static void Open(string scene, int panel = -1)
	{
		BootTo(scene == "Game" ? "Game" : "Menu", ("Tutorial", scene == "Game" ? 1 : 2), ("CurrentEnergy", 0));
		if (panel >= 0) MenuController.Instance.panels[panel].SetActive(true);
		if (scene.StartsWith("MiniGame"))
		{
			Cmd("send Loading Load " + scene);
			RunUntilScene(scene, 4);
		}
		EngineHost.Frame();
	}

	// The banner is made and shown unless Ads is 1.
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void BannerUnlessAdsRemoved(int ads)
	{
		BannerView before = BannerView.Last;
		BootTo("Menu", ("Tutorial", 2), ("Ads", ads));
		Assert.Equal(ads == 0, BannerView.Last != before && BannerView.Last.IsShown);
	}

	// An interstitial shows each time the rounds (retries) pass InterstitialAdCount of the phase (a new one after the first).
	[Fact]
	public void InterstitialAfterRounds()
	{
		BootTo("Game", ("Tutorial", 1), ("MenuTutorial", 1), ("InterstitialAdCount1", 1));
		for (int shown = 0; shown < 2; shown++)
		{
			Cmd("send GameController RetryClick");
			EngineHost.Run(1);
			Assert.Equal(shown, InterstitialAd.ShownCount);
			Cmd("send GameController RetryClick");
			EngineHost.Run(1);
			Assert.Equal(shown + 1, InterstitialAd.ShownCount);
		}
		NoErrors();
	}

	// A finished rewarded ad pays the handler of the placement that asked for it ("KEY=N" a pref, "-TEXT" gone from the screen).
	[Theory]
	[InlineData("Game", -1, "", "GameController RetryAdClick", "CurrentEnergy=4")]
	[InlineData("Game", -1, "", "GameController GetRewardClick 25", "Coin=25")]
	[InlineData("Menu", -1, "", "MenuController OpenRewardEnergyAd", "CurrentEnergy=5")]
	[InlineData("Game", -1, "GameController RetryClick", "OfferManager OnClickOffer", "CurrentEnergy=5")]
	[InlineData("Menu", -1, "", "MenuController OpenRewardCoinAd", "Coin=20")]
	[InlineData("Menu", 1, "", "StoreController OpenAd", "Coin=20")]
	[InlineData("MiniGame_TheDefender", -1, "MiniGameEagleAttack_GameController GameOver", "MiniGameEagleAttack_GameController ContinueClick", "-GAME OVER")]
	[InlineData("MiniGame_FlappyDunk", -1, "MiniGame_FlappyDunk_GameController GameOver", "MiniGame_FlappyDunk_GameController ContinueClick", "-GAME OVER")]
	public void RewardedAdPaysItsPlacement(string scene, int panel, string setup, string ad, string expect)
	{
		Open(scene, panel);
		if (setup != "") Cmd("send " + setup);
		Assert.Equal(expect.StartsWith("-"), Cmd("show").Contains(expect.Substring(1)));
		Cmd("send " + ad);
		EngineHost.Run(2);
		if (expect.StartsWith("-")) Assert.DoesNotContain(expect.Substring(1), Cmd("show"));
		else Assert.Equal(int.Parse(expect.Split('=')[1]), Int(expect.Split('=')[0]));
		NoErrors();
	}

	// No ad ready gives the Wifi message; a failed or skipped ad pays nothing and the buttons work again.
	[Theory]
	[InlineData(false, ShowResult.Finished)]
	[InlineData(true, ShowResult.Failed)]
	[InlineData(true, ShowResult.Skipped)]
	public void UnpaidAdFreesButtons(bool ready, ShowResult result)
	{
		Open("Game");
		Advertisement.TestReady = ready;
		Advertisement.TestResult = result;
		Cmd("send GameController RetryAdClick");
		EngineHost.Run(1);
		Assert.Equal(0, Int("CurrentEnergy"));
		Assert.Equal(!ready, Cmd("show").Contains("Wifi"));
		Cmd("send GameController HomeClick");
		RunUntilScene("Menu", 1);
		NoErrors();
	}

	// The game's own start logs its event, and each FBManager.Log... sends one app event with its arguments.
	[Fact]
	public void AnalyticsReachAppEvents()
	{
		BootTo("Menu", ("Tutorial", 2));
		Assert.Contains(FB.LoggedEvents, e => e.Name == "NotSkipIntro");
		var logs = typeof(FBManager).GetMethods().Where(m => m.Name.StartsWith("Log")).ToArray();
		Assert.Equal(17, logs.Length);
		foreach (var m in logs)
		{
			FB.LoggedEvents.Clear();
			var args = m.GetParameters().Select(p => p.ParameterType == typeof(string) ? "x" : System.Activator.CreateInstance(p.ParameterType)).ToArray();
			m.Invoke(FBManager.Instance, args);
			Assert.Equal(args.Length, Assert.Single(FB.LoggedEvents).Parameters.Count);
		}
	}

	// Purchases route by id once billing pays; unpaid grants nothing. The banner shows until ads are removed.
	[Theory]
	[InlineData(1, "StoreController Purchase HeroParrot_coins_3", false, "Coin=0")]
	[InlineData(1, "StoreController Purchase HeroParrot_coins_3", true, "Coin=1800")]
	[InlineData(-1, "MenuController RemoveAds", true, "Ads=1")]
	[InlineData(3, "LevelSelector PurchaseChapter 3", true, "Chapter3=1")]
	[InlineData(3, "LevelSelector PurchaseBoth", true, "Chapter4=1")]
	[InlineData(2, "Selector Buy 10", true, "Player10=1")]
	[InlineData(-1, "EnergyManager PurchaseEnergy HeroParrot_EnergyPack2", true, "MaxEnergy=40")]
	public void PurchaseRoutesById(int panel, string buy, bool pay, string expect)
	{
		Open("Menu", panel);
		if (pay) TestStore.PayNextPurchase();
		Cmd("send " + buy);
		EngineHost.Run(1);
		Assert.Equal(int.Parse(expect.Split('=')[1]), Int(expect.Split('=')[0]));
		Assert.Equal(!pay, Cmd("show").Contains("Purchase failed"));
		Assert.Equal(Int("Ads") == 0, BannerView.Last.IsShown);
		NoErrors();
	}
}
