// The Defender and Flappy Dunk, played from the Menu.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MiniGameTests : TestKit
{
	const string Defender = "MiniGameEagleAttack_GameController", Flappy = "MiniGame_FlappyDunk_GameController";

	static void StartFrom(string game, string scene)
	{
		BootTo("Menu", ("Tutorial", 2), ("MenuTutorial", 1));
		Cmd("send MenuController LoadMiniGame " + game);
		RunUntilScene(scene);
		EngineHost.Run(1);
	}

	static MiniGame_EagleAttack_EagleController[] EaglesInPlay() => Object.FindObjectsOfType<MiniGame_EagleAttack_EagleController>();

	// Runs until the retry's reload (or a load) has started the scene afresh.
	static void RunUntilReloaded()
	{
		for (int i = 0; i < 180 && Time.timeSinceLevelLoad > 0.5f; i++) EngineHost.Frame();
		Assert.True(Time.timeSinceLevelLoad <= 0.5f);
		EngineHost.Run(1);
	}

	// A hit scores and saves the best; the hit and the catcher return the fired ball to the pool; an eagle through
	// shows the result; continue clears the eagles and the round goes on; the claim adds 2 energy, kept through retry
	// and paid out by the Menu after home.
	[Fact]
	public void DefenderScoresContinuesAndPaysTheClaim()
	{
		StartFrom("TheDefender", "MiniGame_TheDefender");
		Cmd("send " + Defender + " ActiveGame");
		EngineHost.Run(4);
		Cmd("send MiniGameEagleAttack_Launcher Fire 0");
		Cmd("contact MiniGame_EagleAttack_EagleController Ball0 ball0");
		Assert.Contains("Score: 1", Cmd("show"));
		Assert.Equal(1, Int("MiniGameEagleAttack_BestScore"));
		EngineHost.Run(0.3f);
		Cmd("send MiniGameEagleAttack_Launcher Fire 0");
		Cmd("contact BallCatcher Ball0 ball0 exit");
		Assert.Empty(Object.FindObjectsOfType<MiniGameEagleAttack_Ball>());

		for (int i = 0; i < 40 && !Cmd("show").Contains("Result: GAME OVER"); i++) EngineHost.Run(0.5f);
		Assert.Contains("Result: GAME OVER", Cmd("show"));
		for (int i = 0; i < 600 && EaglesInPlay().Length == 0; i++) EngineHost.Frame();
		var fallen = EaglesInPlay().ToDictionary(g => g, g => g.transform.position.y);
		Cmd("send " + Defender + " ContinueClick");
		Assert.All(fallen, e => Assert.True(!e.Key.gameObject.activeSelf || e.Key.transform.position.y > e.Value));
		EngineHost.Run(1);
		Assert.DoesNotContain("GAME OVER", Cmd("show"));

		Cmd("send " + Defender + " ClaimConcrate");
		Assert.Equal(2, Int("MiniGameRewardEnergy"));
		Cmd("send " + Defender + " RetryClick");
		RunUntilReloaded();
		Assert.Equal("MiniGame_TheDefender", EngineHost.ActiveScene);
		Assert.DoesNotContain("Score: 1", Cmd("show"));
		Cmd("send " + Defender + " Home");
		RunUntilScene("Menu", 3);
		EngineHost.Run(1);
		Assert.Contains("You got a reward from the last game", Cmd("show"));
		Assert.Equal(0, Int("MiniGameRewardEnergy"));
		NoErrors();
	}

	// While every eagle is shot down the round goes on; the first eagle let through ends it. Clearing a small
	// group collects nothing; clearing the full group of four (the 26th spawn) collects the reward to claim.
	[Fact]
	public void EagleGettingThroughEndsTheRound()
	{
		StartFrom("TheDefender", "MiniGame_TheDefender");
		Cmd("send " + Defender + " ActiveGame");
		Assert.DoesNotContain("Reward", ShootDownThenLetOneThrough("eagles"));
		Cmd("send " + Defender + " ContinueClick");
		Assert.Contains("Reward: Claim +2 energy", ShootDownThenLetOneThrough("eagles4-"));
		NoErrors();
	}

	// Shoots every eagle group in play (a ball contact per bird) until one named `until`... is cleared, then spares the
	// lowest group and goes on shooting the rest. Returns the screen once the round is over, which must not be before.
	static string ShootDownThenLetOneThrough(string until)
	{
		MiniGame_EagleAttack_EagleController spared = null;
		bool cleared = false;
		for (int t = 0; t < 600; t++)
		{
			EngineHost.Run(0.5f);
			string screen = Cmd("show");
			if (screen.Contains("Result: GAME OVER"))
			{
				Assert.NotNull(spared);
				return screen;
			}
			var groups = EaglesInPlay().OrderBy(g => g.transform.position.y).ToList();
			if (cleared && spared == null) spared = groups.FirstOrDefault();
			foreach (var group in groups.Where(g => g != spared))
			{
				for (int k = 0; k < 4 && group.gameObject.activeSelf; k++)
					Cmd("contact MiniGame_EagleAttack_EagleController@" + group.name + " Ball0");
				Assert.False(group.gameObject.activeSelf);
				cleared |= group.name.StartsWith(until);
			}
		}
		Assert.Fail("the round did not end");
		return null;
	}

	// Once the barrel aims low, a drag above its tip leaves the aim alone: the ball flies where the barrel
	// points, not back across the screen.
	[Fact]
	public void BallFliesWhereTheBarrelAims()
	{
		StartFrom("TheDefender", "MiniGame_TheDefender");
		Cmd("send " + Defender + " ActiveGame");
		EngineHost.Run(4);
		Cmd("swipe 360 300 0 150");
		Cmd("swipe 0 150 0 100");
		Cmd("swipe 0 300 0 330");
		Cmd("send MiniGameEagleAttack_Launcher Fire 0");
		Vector3 barrel = GameObject.Find("barrel").transform.right;
		Assert.InRange(Vector3.Angle(barrel, Object.FindObjectOfType<MiniGameEagleAttack_Ball>().GetComponent<Rigidbody2D>().velocity), 0, 2);
	}

	// A spawn chance above 0.85 sends a second group half a second later, mirrored across the middle.
	[Fact]
	public void HighChanceSpawnsAMirroredGroup()
	{
		StartFrom("TheDefender", "MiniGame_TheDefender");
		FieldInfo rng = typeof(Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static);
		object random = rng.GetValue(null);
		// Group, x 1.1, chance 0.9, one bird, its lane; then the mirrored group's draws.
		rng.SetValue(null, new Draws(0, 0.75, 0.9, 0.1, 0, 0, 0.75, 0.5, 0.1, 0));
		Cmd("send MiniGameEagleAttack_EagleGenerator Generate 1000");
		EngineHost.Run(0.6f);
		rng.SetValue(null, random);
		float[] xs = EaglesInPlay().Select(g => g.transform.position.x).OrderBy(x => x).ToArray();
		Assert.Equal(2, xs.Length);
		Assert.Equal(-xs[0], xs[1], 3);
	}

	// The engine's Random giving these draws first, then random ones.
	class Draws : System.Random
	{
		readonly Queue<double> next;
		public Draws(params double[] values) { next = new Queue<double>(values); }
		protected override double Sample() => next.Count > 0 ? next.Dequeue() : base.Sample();
	}

	// The first tap starts, taps flap, a passed gap scores and saves the best; a heart then a spike ends the
	// round with the reward to claim; continue revives the bird (it scores again); claim +2; retry, home.
	[Fact]
	public void FlappyDunkScoresEndsContinuesAndClaims()
	{
		StartFrom("FlappyDunk", "MiniGame_FlappyDunk");
		Cmd("tap");
		EngineHost.Run(1);
		Cmd("tap");
		Cmd("contact MiniGame_FlappyDunk_PlayerController Step");
		Assert.Contains("Score: 1", Cmd("show"));
		Assert.Equal(1, Int("MiniGameFlappyDunk_BestScore"));

		Cmd("contact MiniGame_FlappyDunk_PlayerController Heart");
		Cmd("contact MiniGame_FlappyDunk_PlayerController Spike");
		EngineHost.Run(3);
		string screen = Cmd("show");
		Assert.Contains("Result: GAME OVER", screen);
		Assert.Contains("Reward: Claim +2 energy", screen);

		Cmd("send " + Flappy + " ContinueClick");
		EngineHost.Run(1.5f);
		Cmd("contact MiniGame_FlappyDunk_PlayerController Step");
		screen = Cmd("show");
		Assert.DoesNotContain("GAME OVER", screen);
		Assert.Contains("Score: 2", screen);

		Cmd("send " + Flappy + " ClaimConcrate");
		Assert.Equal(2, Int("MiniGameRewardEnergy"));
		Cmd("send " + Flappy + " RetryClick");
		RunUntilReloaded();
		Assert.Equal("MiniGame_FlappyDunk", EngineHost.ActiveScene);
		Assert.DoesNotContain("Score:", Cmd("show"));
		Cmd("send " + Flappy + " Home");
		RunUntilScene("Menu", 2);
		NoErrors();
	}
}
