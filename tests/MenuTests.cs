// The Menu, and the rules they rest on: energy, level parsing, star counting, the rate reward.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class MenuTests : TestKit
{
	// Boots to the Menu past its tutorial (the given prefs win), lets the connection check fail and closes its message.
	static void Menu(params (string, object)[] prefs)
	{
		BootTo("Menu", new (string, object)[] { ("Tutorial", 2), ("MenuTutorial", 1), ("InternetCheckingServer", "http://127.0.0.1:" + FreePort() + "/") }.Concat(prefs).ToArray());
		EngineHost.Run(6.5f);
		Dialog();
	}

	// The message on screen, then closed as its button does ("" when none).
	static string Dialog()
	{
		if (!MessageDialog.Instance.gameObject.activeSelf) return "";
		string s = MessageDialog.Instance.text.text;
		Cmd("send MessageDialog Hide");
		return s;
	}

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	static void SetField(object target, string name, object value)
	{
		var f = (target as Type ?? target.GetType()).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
		f.SetValue(target is Type ? null : target, value);
	}

	static void Cleared(int chapter, int levels, int stars)
	{
		for (int l = 1; l <= levels; l++)
		{
			PlayerPrefs.SetInt("Chapter" + chapter + "Level" + l, 1);
			for (int s = 0; s < stars; s++) PlayerPrefs.SetInt("GetStar-" + chapter + "-" + l + "-" + s, 1);
		}
	}

	// Boards, greeting, notifier and the mini-game reward; online: sign-in, update popup, one offer; offline: the message.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Opening(bool online)
	{
		int port = FreePort();
		using var server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		if (online)
		{
			server.Start();
			server.GetContextAsync().ContinueWith(t => { t.Result.Response.OutputStream.Write(Encoding.UTF8.GetBytes("ok")); t.Result.Response.Close(); });
		}
		BootTo("Menu", ("Tutorial", 2), ("MenuTutorial", 1), ("Coin", 120), ("MiniGameRewardEnergy", 2), ("InternetCheckingServer", "http://127.0.0.1:" + port + "/"));
		for (int i = 0; i < 600 && !CheckInternet.Instance.IsDone(); i++) { EngineHost.Frame(); Thread.Sleep(5); }
		EngineHost.Run(2);
		string show = Cmd("show");
		Assert.Contains("Gems: 120", show);
		Assert.Contains("Stars: <size=40>Total <size=55>0<sprite=3>", show);
		int h = DateTime.Now.Hour;
		Assert.Equal(h > 3 && h < 12 ? "Good Morning Player" : h >= 12 && h < 18 ? "Good Afternoon Player" : "Good Evenning Player", MenuController.Instance.rateTitle1.text);
		Assert.True(MenuController.Instance.bullentineNotifier.activeSelf);
		Assert.Equal(17, Int("CurrentEnergy"));
		Assert.Equal(0, Int("MiniGameRewardEnergy"));
		Assert.StartsWith("You got a reward from the last game", Dialog());
		Assert.Equal(online ? "" : "NO INTERNET CONNECTION", Dialog());
		Assert.Equal(online, EngineHost.Output.Contains("PLAY GAME LOGIN REFUSED"));
		Assert.Equal(online, show.Contains("UpdateMessage: A new version is available"));
		Assert.Equal(online ? 1 : 0, EngineHost.Output.Count(l => l.StartsWith("Offer: ")));
		Assert.Equal(online, show.Contains("OfferLabel: Offer"));
		NoErrors();
	}

	// A startup step that throws (a daily-reward date saved in another format) is logged, and the menu stays in use.
	[Fact]
	public void StartupErrorKeepsMenu()
	{
		Menu(("TodayReward", "31.12.2026 00:00:00"));
		Assert.True(MenuController.Instance.gameObject.activeSelf);
		Assert.Contains(EngineHost.Output, l => l.Contains("FormatException"));
	}

	// The level popup's Play spends 1 energy and loads the Game at that level, also after a locked endless Play.
	[Fact]
	public void StoryLevelStarts()
	{
		Menu();
		Cmd("send MenuController StartGame");
		Cmd("send LevelInfo Play");
		Cmd("send GameObject@LevelSelector SetActive true");
		Cmd("send MenuController StartStoryMode 1-1");
		Assert.Contains("Title: <size=70>Chapter 1\\n<size=40>Level 2", Cmd("show"));
		Cmd("send LevelInfo Play");
		RunUntilScene("Game", 4);
		Assert.Equal(14, Int("CurrentEnergy"));
		Assert.Equal(-1, Int("Mode"));
		Assert.Equal((1, 2), (Int("Chapter"), Int("Level")));
		NoErrors();
	}

	// Chapter 3 short of purchase shows its panel (billing unpaid keeps it locked); chapter 4 short of stars the gate.
	[Fact]
	public void LockedChapters()
	{
		Cleared(1, 16, 3);
		Cleared(2, 8, 3);
		Menu();
		Cmd("send GameObject@LevelSelector SetActive true");
		Cmd("send LevelSelector ToChapter 1");
		EngineHost.Run(1);
		Cmd("send LevelSelector ToChapter 1");
		EngineHost.Run(1);
		Assert.Contains("Message: Unlock chapter 3", Cmd("show"));
		Cmd("send LevelSelector PurchaseChapter 3");
		Assert.StartsWith("<size=50>Purchase failed", Dialog());
		Assert.Equal(0, Int("Chapter3"));
		Cmd("send LevelSelector ToChapter 1");
		EngineHost.Run(1);
		string show = Cmd("show");
		Assert.Contains("Message: You only need 18<sprite=3> more to play this mode", show);
		Assert.DoesNotContain("Unlock chapter", show);
		NoErrors();
	}

	// Next over the strip keeps unlocked modes only; Play spends 1 energy and loads the Game in the kept mode.
	[Fact]
	public void EndlessModes()
	{
		Menu(("ModeEndless1", 1), ("ModeEndless2", 1), ("BestEndless1", 42));
		Cmd("send MenuController Next");
		EngineHost.Run(1);
		Assert.Equal(1, Int("LastEndlessMode"));
		Assert.Contains("EndlessBest: <size=40>Best <size=55><color=#DE8A00FF>42", Cmd("show"));
		Cmd("send MenuController Next");
		EngineHost.Run(1);
		Assert.Equal(1, Int("LastEndlessMode"));
		Cmd("send MenuController StartGame");
		Assert.Contains("Title: <size=70>Dark Rain", Cmd("show"));
		Assert.Contains("Best: <size=35>Best: 42", Cmd("show"));
		Cmd("send LevelInfo Play");
		RunUntilScene("Game", 4);
		Assert.Equal((1, 14), (Int("Mode"), Int("CurrentEnergy")));
		NoErrors();
	}

	// The endless board shows the best of the mode the strip opens on.
	[Fact]
	public void EndlessBoardShowsTheOpenMode()
	{
		Menu(("ModeEndless1", 1), ("LastEndlessMode", 1), ("BestEndless0", 12), ("BestEndless1", 34));
		Assert.Contains("EndlessBest: <size=40>Best <size=55><color=#DE8A00FF>34", Cmd("show"));
		NoErrors();
	}

	// A swipe and ChangeToMode move between pages, wrapping from the first to the last, with the page's bird and colour.
	[Fact]
	public void PageCarousel()
	{
		Menu(("ModeEndless1", 1), ("EndlessPlayerIndex", 3));
		Transform[] pages = MenuController.Instance.menuUI.transform.Cast<Transform>().Where(t => t.name.StartsWith("Page")).ToArray();
		int Page() => Array.FindIndex(pages, p => p.localPosition.x == 0);
		Color endless = new Color(221 / 255f, 224 / 255f, 1, 1), mini = new Color(150 / 255f, 224 / 255f, 1, 1);
		foreach (var (move, page, bird, colour) in new[] { ("swipe 600 800 300 800", 1, 3, endless), ("send MenuController ChangeToMode 1", 2, 3, mini),
			("send MenuController ChangeToMode 1", 3, 3, mini), ("send MenuController ChangeToMode 1", 0, 0, Color.white) })
		{
			Cmd(move);
			EngineHost.Run(1);
			Assert.Equal((page, bird, colour), (Page(), Int("PlayerIndex"), MenuController.Instance.backGround.color));
		}
		Cmd("send MenuController ChangeToMode -1");
		EngineHost.Run(1);
		Assert.Equal(3, Page());
		NoErrors();
	}

	// Upgrading the storage with gems: +1 max, price +15.
	[Fact]
	public void EnergyUpgrade()
	{
		Menu(("Coin", 30));
		Cmd("send GameObject@EnergyPanel SetActive true");
		Cmd("send EnergyManager UpgradeStorage");
		EngineHost.Run(1);
		Assert.Equal((20, 16, 25), (Int("Coin"), Int("MaxEnergy"), Int("UpgradeAmount")));
		string show = Cmd("show");
		Assert.Contains("UpgradePrice: 25<sprite=2>", show);
		Assert.Contains("EnergyBar: 15/16", show);
		NoErrors();
	}

	// The store's board shows the gems; restore answers and grants nothing.
	[Fact]
	public void Store()
	{
		Menu(("Coin", 70));
		Cmd("send GameObject@Store SetActive true");
		Assert.Contains("Gems: <sprite=7>70", Cmd("show"));
		Cmd("send StoreController Restore");
		Assert.Contains("RESTORE True", EngineHost.Output);
		Assert.Equal(70, Int("Coin"));
		NoErrors();
	}

	// A rescued bird bought with gems and chosen, the page slides again after closing mid-slide; not rescued or short
	// of gems gives a message.
	[Fact]
	public void Birds()
	{
		Menu(("Coin", 600), ("Bird1", 1), ("Bird3", 1));
		Cmd("send Selector Open");
		Cmd("send Selector Buy 1");
		Assert.Equal((100, 1), (Int("Coin"), Int("Player1")));
		Assert.False(Selector.Instance.holder.GetChild(1).GetChild(2).gameObject.activeSelf);
		Cmd("send Selector Select 1");
		Assert.Equal((1, 1), (Int("PlayerIndex"), Int("EndlessPlayerIndex")));
		Cmd("send Selector Next");
		Cmd("send Selector Close");
		Cmd("send Selector Open");
		Cmd("send Selector Next");
		EngineHost.Run(1);
		Assert.Equal(-767, Selector.Instance.container.localPosition.x);
		Cmd("send Selector Buy 2");
		Assert.Equal("<size=50>This bird hasn't been unlocked yet", Dialog());
		Cmd("send Selector Buy 3");
		Assert.Equal("<size=50>You dont have enough <sprite=2>", Dialog());
		Assert.Equal((100, 0, 0), (Int("Coin"), Int("Player2"), Int("Player3")));
		NoErrors();
	}

	// Today's claim on day 3 of the streak pays 150 gems and a spin coin, and the countdown starts.
	[Fact]
	public void DailyReward()
	{
		Menu(("DayInARow", 2), ("TodayReward", DateTime.Today.ToString()));
		Cmd("send GameObject@DailyReward SetActive true");
		EngineHost.Frame();
		Assert.Contains("Notify: <size=20>get your reward now<size=40>!", Cmd("show"));
		Cmd("send BullentineControlle Claim");
		Assert.Equal((150, 2, 3), (Int("Coin"), Int("CurrentSpinCoin"), Int("DayInARow")));
		Assert.Equal(DateTime.Today.AddHours(24).ToString(), PlayerPrefs.GetString("TodayReward"));
		Assert.Matches("Countdown: \\d\\d:\\d\\d", Cmd("show"));
		Assert.StartsWith("<size=60>Daily reward\n<size=50>150", Dialog());
		NoErrors();
	}

	// A missed day restarts the streak, saved at once: the claim pays day 1's prize.
	[Fact]
	public void MissedDayRestartsStreak()
	{
		Menu(("DayInARow", 3), ("TodayReward", DateTime.Today.AddDays(-2).ToString()));
		Cmd("send GameObject@DailyReward SetActive true");
		EngineHost.Frame();
		Assert.Equal(0, Int("DayInARow"));
		Cmd("send BullentineControlle Claim");
		Assert.Equal((20, 1), (Int("Coin"), Int("DayInARow")));
		NoErrors();
	}

	// A spin spends the spin coin, ignores escape while turning, pays its slot's prize and closes; no coin, a message.
	[Fact]
	public void SpinWheel()
	{
		Menu();
		Cmd("send SpinWheelController ActiveWheel");
		Cmd("send SpinWheelController Spin");
		Assert.Equal(0, Int("CurrentSpinCoin"));
		Cmd("key escape");
		Assert.Empty(MenuController.Instance.panels[9].GetComponent<Animator>().triggers);
		Assert.True(MenuController.Instance.panels[9].GetComponent<SpinWheelController>().IsActive());
		EngineHost.Run(5);
		string spin = Assert.Single(EngineHost.Output, l => l.StartsWith("Spin: slot"));
		Assert.Equal(int.Parse(spin.Split(' ').Last()), Int("Coin"));
		Assert.False(MenuController.Instance.panels[9].GetComponent<SpinWheelController>().IsActive());
		Dialog();
		Cmd("send SpinWheelController Spin");
		Assert.StartsWith("You have no <sprite=5>", Dialog());
		NoErrors();
	}

	// The tutorial's steps, the wheel step that goes on by itself once the wheel closes, then MenuTutorial=1.
	[Fact]
	public void MenuTutorialRuns()
	{
		Menu(("MenuTutorial", 0));
		MenuTutorial tutorial = UnityEngine.Object.FindObjectOfType<MenuTutorial>();
		for (int i = 0; i < 5; i++) Cmd("send MenuTutorial Next");
		Assert.True(tutorial.transform.Find("Step4").gameObject.activeSelf);
		Assert.False(tutorial.transform.Find("Step5").gameObject.activeSelf);
		Cmd("send SpinWheelController Spin");
		EngineHost.Run(5);
		Assert.True(tutorial.transform.Find("Step5").gameObject.activeSelf);
		for (int i = 0; i < 4; i++) { Cmd("send MenuTutorial Next"); EngineHost.Run(0.5f); }
		Assert.Equal(1, Int("MenuTutorial"));
		Assert.False(tutorial.gameObject.activeSelf);
		NoErrors();
	}

	// Sound toggles the pref and the audio; reset wipes every pref and goes back to the Loader (and so the prologue).
	[Fact]
	public void SettingsSoundAndReset()
	{
		Menu(("Coin", 500));
		Cmd("send GameObject@Settings SetActive true");
		Cmd("send Settings Sound");
		Assert.True(Int("Sound") == 0 && AudioListener.pause);
		Cmd("send Settings Sound");
		Assert.True(Int("Sound") == 1 && !AudioListener.pause);
		Cmd("send Settings ResetClick");
		Cmd("send Settings WipeData");
		Assert.Equal("Loader", EngineHost.ActiveScene);
		Assert.False(PlayerPrefs.HasKey("Coin") || PlayerPrefs.HasKey("Tutorial"));
		RunUntilScene("Intro", 4);
		NoErrors();
	}

	// Escape offers to quit; leaderboard, log-in, share, update popup buttons, open URL and the eagle cameo.
	[Fact]
	public void OtherButtons()
	{
		Menu();
		Cmd("key escape");
		Assert.True(MenuController.Instance.quitUI.activeSelf);
		foreach (string b in new[] { "ShowLeaderBoard", "LoginFB", "FbClick", "OpenURL https://example.com/more" }) Cmd("send MenuController " + b);
		foreach (string l in new[] { "LEADERBOARD LOGIN False", "FB LOGIN CANCELLED", "FB SHARE CANCELLED", "OpenURL: https://example.com/more" }) Assert.Contains(l, EngineHost.Output);
		Cmd("send UpdatePopup Check");
		Assert.Contains("A new version is available", Cmd("show"));
		Cmd("send MenuController RemindLater");
		Assert.DoesNotContain("A new version is available", Cmd("show"));
		Cmd("send UpdatePopup Check");
		Cmd("send MenuController OpenUpdate");
		Assert.DoesNotContain("A new version is available", Cmd("show"));
		Assert.Equal("OpenURL: " + Support.Instance.link_ANDROID, EngineHost.Output.Last(l => l.StartsWith("OpenURL")));
		Cmd("send MenuController CallEagle");
		Assert.True(MenuController.Instance.eagle.activeSelf);
		Assert.Equal(0, Int("EagleAppear"));
		EngineHost.Run(3);
		Assert.False(MenuController.Instance.eagle.activeSelf);
		NoErrors();
	}

	// Rate: back without OpenRate nothing; back within 6 s of OpenRate only a message; later 50 gems, 3 energy past
	// the cap, Rate=1 and the panel closes.
	[Fact]
	public void RateRewardNeedsSixSecondsAway()
	{
		Menu();
		Cmd("send GameObject@RateUI SetActive true");
		Cmd("pause");
		Cmd("resume");
		Assert.Equal(("", 0, 0), (Dialog(), Int("Coin"), Int("Rate")));
		Cmd("send MenuController OpenRate");
		Assert.Contains("OpenURL: " + Support.Instance.link_ANDROID, EngineHost.Output);
		Cmd("pause");
		Cmd("resume");
		Assert.StartsWith("Hmm, did you really do it??", Dialog());
		Assert.Equal((0, 0, 15), (Int("Coin"), Int("Rate"), EnergyManager.Instance.GetEnergy()));
		SetField(MenuController.Instance, "openRateTime", DateTime.Now.AddSeconds(-7));
		Cmd("pause");
		Cmd("resume");
		EngineHost.Run(1);
		Assert.Equal((50, 1, 18), (Int("Coin"), Int("Rate"), Int("CurrentEnergy")));
		Assert.Equal("Close", MenuController.Instance.rateUI.GetComponent<Animator>().lastTrigger);
		NoErrors();
	}

	// Energy: +1 per 300 s away (the remainder carried) and while open, capped at the maximum; only bonus energy passes it.
	[Fact]
	public void EnergyRefillAndCap()
	{
		Menu(("CurrentEnergy", 10), ("InitRefillTime", DateTime.Now.AddSeconds(-750).ToString()));
		Assert.Equal(12, Int("CurrentEnergy"));
		Assert.Contains("EnergyTimer: 02:", Cmd("show"));
		SetField(typeof(EnergyManager), "lastEnergyRefillTime", DateTime.Now.AddSeconds(-301));
		EngineHost.Run(1.1f);
		Assert.Equal(13, Int("CurrentEnergy"));
		SetField(typeof(EnergyManager), "lastEnergyRefillTime", DateTime.Now.AddSeconds(-3000));
		Cmd("pause");
		Cmd("resume");
		Assert.Equal(15, Int("CurrentEnergy"));
		EnergyManager.Instance.IncreaseEnergy(1);
		Assert.Equal(15, Int("CurrentEnergy"));
		EnergyManager.Instance.IncreaseEnergy(3, true);
		Assert.Equal(18, Int("CurrentEnergy"));
		NoErrors();
	}

	// Short of energy, Play opens the energy offer and loads nothing (and 1 energy is then enough); short of gems, the upgrade opens the gem offer.
	[Fact]
	public void ShortOfEnergyOrGemsOpensOffer()
	{
		Menu(("CurrentEnergy", 0), ("Coin", 5));
		Cmd("send MenuController StartStoryMode 1-0");
		Cmd("send LevelInfo Play");
		EngineHost.Run(4);
		Assert.Equal(("Menu", 0), (EngineHost.ActiveScene, Int("CurrentEnergy")));
		Assert.Contains("OfferMessage: You want some <sprite=4>", Cmd("show"));
		Cmd("send OfferManager Hide");
		Cmd("send EnergyManager UpgradeStorage");
		Assert.Equal((5, 15), (Int("Coin"), PlayerPrefs.GetInt("MaxEnergy", 15)));
		Assert.Contains("OfferMessage: You want some <sprite=2>", Cmd("show"));
		EnergyManager.Instance.IncreaseEnergy(1);
		Cmd("send LevelInfo Play");
		RunUntilScene("Game", 4);
		Assert.Equal(0, Int("CurrentEnergy"));
		NoErrors();
	}

	// StartStoryMode "c-l" opens chapter c, level l+1 (one or two digits); Continue opens the saved level.
	[Fact]
	public void StoryModeParsesChapterAndLevel()
	{
		Menu(("Chapter", 3), ("Level", 8));
		Assert.Contains("Continue: Continue 3-8", Cmd("show"));
		foreach (var (arg, level) in new[] { ("2-9", "Chapter 2\\n<size=40>Level 10"), ("4-15", "Chapter 4\\n<size=40>Level 16") })
		{
			Cmd("send MenuController StartStoryMode " + arg);
			Assert.Contains(level, Cmd("show"));
		}
		Cmd("send MenuController Continue");
		Assert.Contains("Chapter 3\\n<size=40>Level 8", Cmd("show"));
		NoErrors();
	}

	// Stars count per chapter up to the first unmarked level, on the menu board and for the chapter gate; locks follow each level's mark.
	[Fact]
	public void StarsStopAtFirstUnmarkedLevel()
	{
		Cleared(1, 1, 3);
		Cleared(1, 3, 2);
		PlayerPrefs.SetInt("Chapter1Level2", 0);
		Cleared(2, 1, 1);
		Menu();
		Assert.Contains("Stars: <size=40>Total <size=55>4<sprite=3>", Cmd("show"));
		Cmd("send GameObject@LevelSelector SetActive true");
		Cmd("send LevelSelector ToChapter 1");
		string show = Cmd("show");
		Assert.Contains("You only need 26<sprite=3>", show);
		Assert.Contains("Lock: 1-2 locked", show);
		Assert.DoesNotContain("1-1 locked", show);
		Assert.DoesNotContain("1-3 locked", show);
		NoErrors();
	}
}
