// Prologue and chapter intros by flag.
using UnityEngine;
using Xunit;

public class IntroTests : TestKit
{
	// Start, lines advanced by NextLine, the eagle attack, the cage bounce (taps), then Game 1-1 with Tutorial 1;
	// or Skip, which marks SKIPINTRO and goes the same way.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PrologueEndsInFirstLevel(bool skip)
	{
		BootTo("Intro");
		EngineHost.Run(2);
		Cmd("send IntroController StartScene1");
		if (skip) Cmd("send IntroController Skip");
		for (int i = 0; i < 200 && EngineHost.ActiveScene == "Intro"; i++)
		{
			Cmd("send IntroController NextLine");
			GameObject attack = GameObject.Find("BirdAttack");
			if (attack != null && attack.GetComponent<Animator>().enabled) Cmd("send IntroController Attack");
			Cmd("tap");
			EngineHost.Run(0.2f);
		}
		RunUntilScene("Game", 1);
		Assert.Equal((1, 1, 1, skip ? 1 : 0), (Int("Tutorial"), Int("Chapter"), Int("Level"), Int("SKIPINTRO")));
		NoErrors();
	}

	// Each intro flag plays its intro, clears the flag and goes to its level or to the Menu.
	[Theory]
	[InlineData("IntroChapter2 IsEnoughStar", "Game", 2, 1, null)]
	[InlineData("IntroChapter2", "Menu", 1, 16, null)]
	[InlineData("IntroChapter3 IsEnoughStar Chapter3", "Game", 3, 1, null)]
	[InlineData("IntroChapter3 IsEnoughStar", "Menu", 2, 16, "purchase the new chapter")]
	[InlineData("IntroEnemy", "Game", 2, 9, null)]
	[InlineData("IntroEagleLaser", "Game", 4, 14, null)]
	[InlineData("IntroEnding", "Menu", 1, 1, "finished the game")]
	public void ChapterIntroGoesOn(string flags, string scene, int chapter, int level, string message)
	{
		string[] keys = flags.Split(' ');
		BootTo("Intro", System.Array.ConvertAll(keys, k => (k, (object)1)));
		for (int i = 0; i < 250 && EngineHost.ActiveScene == "Intro"; i++)
		{
			Cmd("send IntroController NextLine");
			EngineHost.Run(0.2f);
		}
		RunUntilScene(scene, 1);
		Assert.Equal((0, chapter, level), (Int(keys[0]), Int("Chapter"), Int("Level")));
		if (message != null) Assert.Contains(message, Cmd("show"));
		NoErrors();
	}
}
