// The Game scene: story play, results and rewards, pause and tutorial, chapter and level pieces, endless play.
using System;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class GameTests : TestKit
{
	// Boots into Game past the tutorials (the given prefs win) and starts the round with a tap.
	static void Play(params (string, object)[] prefs)
	{
		Open(prefs);
		Tap();
	}

	static void Tap()
	{
		Cmd("tap");
		EngineHost.Run(1);
	}

	static void Open(params (string, object)[] prefs)
	{
		BootTo("Game", new (string, object)[] { ("Tutorial", 1), ("MenuTutorial", 1), ("FIRST_INIT", 1), ("Tut1", 1), ("Tut2", 1), ("Tut3", 1) }.Concat(prefs).ToArray());
	}

	static void Die()
	{
		Cmd("contact PlayerController Spike Spike1 collision");
		EngineHost.Run(1.5f);
	}

	// The message on screen, then closed as its button does ("" when none).
	static string Dialog()
	{
		if (!MessageDialog.Instance.gameObject.activeSelf) return "";
		string s = MessageDialog.Instance.text.text;
		Cmd("send MessageDialog Hide");
		return s;
	}

	static T Get<T>(object o, string field) =>
		(T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);

	static GameObject Result => GameController.Instance.resultUI.gameObject;

	// Gems saved on pickup, three stars, the cage's bird and the key win: stars saved, next level unlocked,
	// +4 first-win energy, the rescued bird unlocked.
	[Fact]
	public void WinLevel()
	{
		Play(("Level", 2), ("CurrentEnergy", 8));
		Cmd("contact PlayerController Gem");
		Assert.Equal(1, Int("Coin"));
		foreach (int s in new[] { 1, 2, 3 }) Cmd("contact PlayerController Star " + s + "Star");
		Cmd("contact CageTrigger Player collision");
		Cmd("contact PlayerController Key");
		EngineHost.Run(4);
		Assert.True(Result.activeSelf);
		Assert.Equal(new[] { 1, 1, 1 }, new[] { 0, 1, 2 }.Select(s => Int("GetStar-1-2-" + s)));
		Assert.Equal((1, 3, 1, 1), (Int("Chapter"), Int("Level"), Int("Chapter1Level3"), Int("RewardEnergy1-2")));
		Assert.Equal(12, Int("CurrentEnergy"));
		Assert.Equal((1, 1), (Int("SaveBird-1-2"), Int("Bird2")));
		Assert.Contains("EnergyText: 12/15", Cmd("show"));
		Assert.Equal(new[] { "CompleteLevel", "PassLevel" }, FB.LoggedEvents.Select(e => e.Name).Where(n => n.EndsWith("Level")));
		NoErrors();
	}

	// A spike kills (loss result, RetryTime +1); Retry costs 1 energy and replays; with none it does nothing but
	// offer energy; the ad retry gives +4 and replays; Home goes to the Menu.
	[Fact]
	public void LoseRetryHome()
	{
		Play(("CurrentEnergy", 1));
		Die();
		Assert.True(Result.activeSelf);
		Assert.Equal(1, Int("RetryTime_Chapter1_Level1"));
		GameController first = GameController.Instance;
		Cmd("send GameController RetryClick");
		EngineHost.Run(1);
		Assert.NotSame(first, GameController.Instance);
		Assert.Equal(("Game", 0), (EngineHost.ActiveScene, Int("CurrentEnergy")));
		Assert.Equal("1", GameController.Instance.text_score.text);

		Tap();
		Die();
		Assert.StartsWith("Aww, you have no <sprite=4> left", Dialog());
		GameController second = GameController.Instance;
		Cmd("send GameController RetryClick");
		EngineHost.Run(1);
		Assert.Same(second, GameController.Instance);
		Assert.Contains("OfferText: You want some <sprite=4>", Cmd("show"));
		Cmd("send GameController RetryAdClick");
		EngineHost.Run(1);
		Assert.NotSame(second, GameController.Instance);
		Assert.Equal(4, Int("CurrentEnergy"));

		Cmd("send GameController HomeClick");
		RunUntilScene("Menu", 2);
		NoErrors();
	}

	// Continue after death costs 100 gems and revives the bird, once a round; a second time, or short of gems, a message.
	[Fact]
	public void ContinueForGems()
	{
		Play(("Coin", 150));
		Die();
		Cmd("send GameController ContinueClick");
		Assert.Equal(50, Int("Coin"));
		Assert.False(Result.activeSelf);
		EngineHost.Run(5.5f);
		Die();
		Assert.True(Result.activeSelf);
		Cmd("send GameController ContinueClick");
		Assert.Equal("You can't continue anymore!", Dialog());

		Cmd("send GameController RetryClick");
		EngineHost.Run(1);
		Tap();
		Die();
		Cmd("send GameController ContinueClick");
		Assert.StartsWith("No gem no resurect", Dialog());
		Assert.Equal((50, true), (Int("Coin"), Result.activeSelf));
		NoErrors();
	}

	// The 3-star reward ad pays its value once; the rate panel (level 6): back without its button nothing, store
	// link, back within 6 s a message, later 50 gems and 2 energy; share.
	[Fact]
	public void ResultRewards()
	{
		Play(("Level", 6), ("CurrentEnergy", 10), ("RewardEnergy1-6", 1));
		foreach (int s in new[] { 1, 2, 3 }) Cmd("contact PlayerController Star " + s + "Star");
		Cmd("contact PlayerController Key");
		EngineHost.Run(4);
		Cmd("send GameController GetRewardClick 50");
		Cmd("send GameController GetRewardClick 50");
		EngineHost.Run(1);
		Assert.Equal((50, 1), (Int("Coin"), Int("Reward1-6")));
		Assert.Contains(FB.LoggedEvents, e => e.Name == "GetRewardBonus");

		Assert.True(GameController.Instance.ratePanel.activeSelf);
		Cmd("pause");
		Cmd("resume");
		Assert.Equal(("", 50), (Dialog(), Int("Coin")));
		Cmd("send GameController OpenRate");
		Assert.Contains("OpenURL: https://play.google.com/store/apps", EngineHost.Output);
		Cmd("pause");
		Cmd("resume");
		Assert.StartsWith("Hmm, did you really do it??", Dialog());
		Assert.Equal((50, 10), (Int("Coin"), Int("CurrentEnergy")));
		typeof(GameController).GetField("openRateTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameController.Instance, DateTime.Now.AddSeconds(-7));
		Cmd("pause");
		Cmd("resume");
		Assert.Equal((100, 12, 1), (Int("Coin"), Int("CurrentEnergy"), Int("Rate")));
		Assert.Equal("Close", GameController.Instance.ratePanel.GetComponent<Animator>().lastTrigger);

		Cmd("send GameController Share");
		Assert.Contains("FB share https://play.google.com/store/apps", EngineHost.Output);
		NoErrors();
	}

	// Escape pauses ("PAUSED", time frozen), Unpause resumes; a pause message closed at once leaves time running;
	// the first-level hints Tut1-Tut3 freeze time until continued.
	[Fact]
	public void PauseAndTutorial()
	{
		Open(("Tut1", 0), ("Tut2", 0), ("Tut3", 0));
		Cmd("key escape");
		Assert.Contains("PauseTitle: PAUSED", Cmd("show"));
		Assert.Equal(0, Time.timeScale);
		Cmd("send GameController UnpauseClick");
		Assert.False(GameController.Instance.pauseUI.gameObject.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Cmd("send MessageDialog ShowMessagePause Paused");
		Cmd("send MessageDialog Hide");
		EngineHost.Run(0.5f);
		Assert.Equal(1, Time.timeScale);

		Transform tutorial = GameController.Instance.pauseUI.parent.Find("Tutorial"), cam = CameraFlow.Instance.transform;
		Cmd("tap");
		foreach (var (hint, y) in new[] { (2, 0f), (3, 4f), (4, 13f) })
		{
			cam.localPosition = new Vector3(0, y);
			EngineHost.Run(2);
			Assert.Equal(0, Time.timeScale);
			Assert.True(tutorial.gameObject.activeSelf && tutorial.GetChild(hint).gameObject.activeSelf);
			Cmd("send GameController UnpauseClick");
			Assert.Equal(1, Time.timeScale);
			Assert.False(tutorial.gameObject.activeSelf);
		}
		Assert.Equal((1, 1, 1), (Int("Tut1"), Int("Tut2"), Int("Tut3")));
		Assert.Contains(FB.LoggedEvents, e => e.Name == "PassTutorial");
		NoErrors();
	}

	// Winning level 16 with the star requirement met opens chapter 2 and Home plays its intro.
	[Fact]
	public void ChapterProgression()
	{
		Play(("Level", 16), ("Chapter2Requirement", 0));
		Cmd("contact PlayerController Key");
		EngineHost.Run(2);
		Assert.Equal((2, 1, 1), (Int("Chapter"), Int("Level"), Int("IsEnoughStar")));
		Cmd("send GameController HomeClick");
		RunUntilScene("Intro", 2);
		Assert.Equal(1, Int("IntroChapter2"));
		NoErrors();
	}

	// Chapter 2 rain and lights, chapter 3 zoom and cage explosion, chapter 4 side scroll and the outside background.
	[Theory]
	[InlineData(2, 1, "rain True lights True size 5 spikes True side False outside False")]
	[InlineData(3, 8, "rain False lights False size 8 spikes False side False outside False")]
	[InlineData(4, 14, "rain False lights False size 5 spikes False side True outside True")]
	public void ChapterPieces(int chapter, int level, string expect)
	{
		Play(("Chapter", chapter), ("Level", level));
		GameController gc = GameController.Instance;
		Transform layer = Get<GameObject>(gc, "bgOutSide").transform.GetChild(0);
		Vector3 from = layer.localPosition;
		EngineHost.Run(1);
		string state = string.Join(" ", "rain", gc.rain.activeSelf, "lights", Get<Light>(gc, "light1").intensity > 1, "size", Camera.main.orthographicSize,
			"spikes", gc.spike.parent.gameObject.activeSelf, "side", Get<GameObject>(gc, "horizontalWall").activeSelf, "outside", Get<GameObject>(gc, "bgOutSide").activeSelf);
		Assert.Equal(expect, state);
		Assert.Equal(chapter == 4, layer.localPosition != from);
		if (chapter == 3)
		{
			Cmd("contact ButtonController@BreakButton Player");
			EngineHost.Run(2.5f);
			Assert.Equal((Vector3.zero, true), (CameraFlow.Instance.transform.position, Get<GameObject>(gc, "level8Chapter3Map").activeSelf));
		}
		NoErrors();
	}

	// The level pieces at chapter 1 level 2: door, big laser, spears, laser, flamethrower, cannon, bomb, shield, booster.
	[Fact]
	public void LevelPieces()
	{
		Play(("Level", 2));
		T Piece<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
		Transform door = GameObject.Find("Door").transform, spear = GameObject.Find("SpearShooter").transform.Find("Spear");
		float doorY = door.localPosition.y;
		foreach (string b in new[] { "DoorButton", "SpearButton", "LaserButton", "FlameButton" }) Cmd("contact ButtonController@" + b + " Player");
		Cmd("contact FlameThrowerController Player");
		Cmd("contact CannonShooter Player");
		EngineHost.Run(1.5f);
		Assert.True(door.localPosition.y > doorY);
		Assert.Equal("Active", BigLaserController.Instance.GetComponent<Animator>().lastTrigger);
		Assert.Equal(new Vector3(-3, 0, 0), spear.localPosition);
		Assert.Equal("Active", Piece<Animator>("Laser").currentState);
		Assert.Equal(new[] { "Deactive", "Active" }, Piece<Animator>("FlameThrower").triggers);
		Assert.Equal("Ready", Piece<Animator>("Cannon").lastTrigger);
		Assert.Contains(Piece<Transform>("Balls").Cast<Transform>(), s => s.gameObject.activeSelf && s.GetComponent<Rigidbody2D>().velocity.x != 0);
		Assert.Equal("Active", Piece<Animator>("Bomb").lastTrigger);

		PlayerController player = PlayerController.Instance;
		Cmd("contact PlayerController Shield");
		Assert.True(Get<SpriteRenderer>(player, "shieldSR").enabled);
		Cmd("contact PlayerController Spike Spike1 collision");
		EngineHost.Run(5.5f);
		Assert.False(Result.activeSelf);
		Cmd("contact PlayerController Booster");
		Assert.True(BlockGenerator.Instance.isBoosting);
		EngineHost.Run(9);
		NoErrors();
	}

	// In endless play wall bounces score and blocks are made (Inferno), or spike walls (Caged, on both sides from the
	// start); a spike ends the round with score and best shown and the best saved.
	[Theory]
	[InlineData(0, "BlockGenerator")]
	[InlineData(2, "SpikeContainer")]
	public void Endless(int mode, string made)
	{
		Play(("Mode", mode), ("BestEndless" + mode, 1));
		if (mode == 2)
		{
			var xs = GameObject.Find(made).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.localPosition.x).ToArray();
			Assert.Equal((0, true, true), (GameController.Instance.score, xs.Any(x => x < 0), xs.Any(x => x > 0)));
		}
		for (int i = 0; i < 20 && GameController.Instance.score < 2; i++)
		{
			Cmd("tap");
			EngineHost.Run(0.3f);
		}
		int score = GameController.Instance.score;
		Assert.True(score >= 2);
		Assert.Contains(GameObject.Find(made).transform.Cast<Transform>(), t => t.gameObject.activeSelf);
		Die();
		string show = Cmd("show");
		Assert.Contains("ScoreResult: " + score + " PTS", show);
		Assert.Contains("HiScoreResult: BEST: " + score + " PTS", show);
		Assert.Equal(score, Int("BestEndless" + mode));
		NoErrors();
	}

	// LevelUp: level 16 (and chapter 3's level 8) lead on only when the stars meet Chapter{n}Requirement, chapters 3 and 4
	// only when bought; chapter 3's level 8 unlocks its endless mode, as do 20 stars in a chapter.
	// stars: stars won in chapter 1, three a level; expect: Chapter-Level-IsEnoughStar-ModeEndless{chapter}.
	[Theory]
	[InlineData(1, 16, 3, 3, 0, "2-1-1-0")]
	[InlineData(1, 16, 3, 4, 0, "1-17-0-0")]
	[InlineData(2, 16, 3, 3, 0, "2-16-1-0")]
	[InlineData(3, 8, 3, 3, 0, "3-8-1-1")]
	[InlineData(3, 8, 3, 3, 1, "4-1-1-1")]
	[InlineData(3, 8, 3, 4, 1, "3-8-0-1")]
	[InlineData(1, 7, 20, 1000, 0, "1-8-0-1")]
	public void LevelUpRules(int chapter, int level, int stars, int requirement, int bought, string expect)
	{
		for (int k = 0; k < stars; k++)
		{
			PlayerPrefs.SetInt("Chapter1Level" + (k / 3 + 1), 1);
			PlayerPrefs.SetInt("GetStar-1-" + (k / 3 + 1) + "-" + k % 3, 1);
		}
		Open(("Chapter", chapter), ("Level", level), ("Chapter" + (chapter + 1) + "Requirement", requirement), ("Chapter3", bought), ("Chapter4", bought));
		Cmd("send GameController LevelUp");
		Assert.Equal(expect, string.Join("-", Int("Chapter"), Int("Level"), Int("IsEnoughStar"), Int("ModeEndless" + chapter)));
		Assert.Equal(1, Int("Chapter" + Int("Chapter") + "Level" + Int("Level")));
		NoErrors();
	}
}
