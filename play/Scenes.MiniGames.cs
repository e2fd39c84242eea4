// The mini-game scenes, The Defender and Flappy Dunk, as their scene files would hold them.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

static partial class Scenes
{
	public static void MiniGame_TheDefender()
	{
		Shared();
		Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
		var gc = Add<MiniGameEagleAttack_GameController>("GameController");
		MiniScreens(gc);
		MiniField(gc, "buttonPanel");
		Set(gc, "bestResultText", Label("BestResult", Get<GameObject>(gc, "resultUI").transform));
		Set(gc, "birdGroup", Hidden(Make("birdGroup")).transform);
		Set(gc, "flash", Hidden(Make("flash", null, typeof(Image))).GetComponent<Image>());
		Set(gc, "birdNest", Make("birdNest", null, typeof(Animator)).transform);
		Set(gc, "loadingBG", Make("loadingBG", null, typeof(Image)).transform);

		// Two balls per element, tagged "Ball" and the element's digit.
		var launcher = Add<MiniGameEagleAttack_Launcher>("Launcher");
		Transform balls = Make("ballHolder", launcher.transform).transform;
		for (int k = 0; k < 3; k++)
			foreach (GameObject b in Kids(Make("element" + k, balls).transform, 2, "ball", typeof(MiniGameEagleAttack_Ball), typeof(Rigidbody2D), typeof(CircleCollider2D)))
			{
				b.tag = "Ball" + k;
				b.SetActive(false);
			}
		Set(launcher, "ballHolder", balls);
		// The barrel sits on the launcher pointing up (its right axis is the barrel), with the element icon and lights.
		Transform barrel = Make("barrel", launcher.transform).transform, top = Make("elementTop", launcher.transform).transform;
		barrel.localEulerAngles = new Vector3(0, 0, 90);
		Set(launcher, "launcherTransforms", barrel);
		Set(launcher, "elementTop", top);
		Set(launcher, "currentElement", Add<SpriteRenderer>("currentElement", top));
		Set(launcher, "lightLauncherSR", Add<SpriteRenderer>("light", barrel));
		Set(launcher, "laserLauncherSR", Add<SpriteRenderer>("laser", barrel));
		Set(launcher, "elementSprites", new Sprite[3]);
		Set(launcher, "lightColors", new[] { Color.white, Color.white, Color.white });

		// Holder i pools groups of i+1 birds; a group is in play while active.
		var generator = Add<MiniGameEagleAttack_EagleGenerator>("EagleGenerator");
		Transform holders = Make("eagleHolder", generator.transform).transform;
		for (int i = 0; i < 4; i++)
			foreach (GameObject g in Kids(Make("holder" + i, holders).transform, 10, "eagles" + (i + 1) + "-", typeof(MiniGame_EagleAttack_EagleController), typeof(Rigidbody2D)))
			{
				g.GetComponent<Rigidbody2D>().isKinematic = true;
				Kids(g.transform, i + 1, "bird", typeof(BoxCollider2D));
				g.SetActive(false);
			}
		Set(generator, "eagleHolder", holders);
		Make("BallCatcher", null, typeof(BallCatcher), typeof(BoxCollider2D));
		Fill();
	}

	public static void MiniGame_FlappyDunk()
	{
		Shared();
		var cam = Add<MiniGame_FlappyDunk_CameraFlow>("CameraFlow");
		GameObject view = Make("Main Camera", cam.transform, typeof(Camera), typeof(CameraShake));
		view.tag = "MainCamera";
		view.transform.localPosition = new Vector3(0, 0, -10);

		var player = Add<MiniGame_FlappyDunk_PlayerController>("Player", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
		player.tag = "Player";
		player.transform.localScale = new Vector3(1.5f, 1.5f, 1);
		foreach (string f in new[] { "playerSprites", "flapSprites", "deadSprites" }) Set(player, f, new Sprite[13]);

		MiniScreens(Add<MiniGame_FlappyDunk_GameController>("GameController"));

		// Each gap piece: its Step trigger, two spikes and a heart.
		var generator = Add<MiniGame_FlappyDunk_BlockGenerator>("BlockGenerator");
		foreach (GameObject piece in Kids(generator.transform, 4, "gap"))
		{
			Make("Step", piece.transform, typeof(BoxCollider2D)).tag = "Step";
			Make("SpikeTop", piece.transform, typeof(BoxCollider2D)).tag = "Spike";
			Make("SpikeBottom", piece.transform, typeof(BoxCollider2D)).tag = "Spike";
			Make("Heart", piece.transform, typeof(CircleCollider2D)).tag = "Heart";
		}
		Set(Add<EffectController>("EffectController"), "blowPS", new ParticleSystem[5]);
		Fill();
	}

	// The game UI with score and best, and the pause, result and (in it) reward screens hidden at start.
	static void MiniScreens(MonoBehaviour gc)
	{
		Transform game = Make("GameUI").transform;
		Set(gc, "gameUI", game.gameObject);
		Set(gc, "scoreText", Label("Score", game));
		Set(gc, "bestText", Label("Best", game));
		Label("Paused", MiniField(gc, "pauseUI"), "PAUSED");
		Transform result = MiniField(gc, "resultUI");
		Label("Result", result, "GAME OVER");
		Label("Reward", MiniField(gc, "rewardUI", result), "Claim +2 energy");
	}

	static Transform MiniField(MonoBehaviour gc, string name, Transform parent = null)
	{
		GameObject go = Hidden(Make(name, parent));
		Set(gc, name, go);
		return go.transform;
	}
}
