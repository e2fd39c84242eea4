// Boot and scene change.
using UnityEngine;
using Xunit;

public class BootTests : TestKit
{
	// After its wait the Loader routes by Tutorial (0 Intro, 1 Game, other Menu); Sound 0 pauses audio.
	[Theory]
	[InlineData(0, 1, "Intro")]
	[InlineData(1, 0, "Game")]
	[InlineData(2, 1, "Menu")]
	public void LoaderRoutesByTutorial(int tutorial, int sound, string scene)
	{
		Boot(("Tutorial", tutorial), ("Sound", sound));
		EngineHost.Run(2.4f);
		Assert.Equal("Loader", EngineHost.ActiveScene);
		RunUntilScene(scene, 2);
		Assert.Equal(sound == 0, AudioListener.pause);
		NoErrors();
	}

	// Loading.Load, GameController.LoadScene and a mini-game's LoadScene fade, then load; the new scene's scripts start.
	[Fact]
	public void LoadersChangeScenes()
	{
		BootTo("Menu", ("Tutorial", 2));
		Cmd("send Loading Load Game");
		Assert.True(Loading.Instance.black.gameObject.activeSelf);
		EngineHost.Run(1);
		Assert.Equal("Menu", EngineHost.ActiveScene);
		RunUntilScene("Game", 3);
		Assert.True(GameController.Instance);
		Cmd("send GameController LoadScene MiniGame_TheDefender");
		RunUntilScene("MiniGame_TheDefender", 1);
		Assert.True(MiniGameEagleAttack_GameController.Instance);
		Cmd("send MiniGameEagleAttack_GameController LoadScene Menu");
		EngineHost.Run(0.3f);
		Assert.Equal("MiniGame_TheDefender", EngineHost.ActiveScene);
		RunUntilScene("Menu", 2);
		Assert.True(MenuController.Instance.isActiveAndEnabled);
		NoErrors();
	}
}
