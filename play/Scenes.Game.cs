// The Game scene as its scene file would hold it: story levels per chapter, endless pools, camera, player, UI.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes
{
	/// <summary>
	/// Builds the Game scene in code. Creation order sets child indexes, and the story levels rely
	/// on those indexes, so keep each parent's children in the order shown.
	/// </summary>
	public static void Game()
	{
		// Shorthands for the component types passed to Make.
		Type IMG = typeof(Image), SR = typeof(SpriteRenderer), ANI = typeof(Animator),
			BOX = typeof(BoxCollider2D), RB = typeof(Rigidbody2D), PS = typeof(ParticleSystem);
		GameObject Go(string name, Transform parent, params Type[] c) => SceneKit.Make(name, parent, c);
		// Same as Go, but the object starts inactive.
		GameObject Off(string name, Transform parent, params Type[] c) => SceneKit.Hidden(SceneKit.Make(name, parent, c));
		// Sets the local position with z at 0 and, if given, the tag. It returns the same object
		// so calls can be chained.
		GameObject At(GameObject go, float x, float y, string tag = null)
		{
			go.transform.localPosition = new Vector3(x, y);
			if (tag != null) go.tag = tag;
			return go;
		}
		// "Wall" must be defined in the project's layers. NameToLayer returns -1 for an unknown
		// name.
		int wall = LayerMask.NameToLayer("Wall");
		// Two box colliders at local x -3 and +3, each stretched to the given height on y. A
		// height of 30 gives walls 30 units tall.
		GameObject Walls(string name, Transform parent, float height)
		{
			GameObject w = Go(name, parent);
			// Side -1 makes WallLeft at x -3; side 1 makes WallRight at x 3.
			foreach (int side in new[] { -1, 1 })
			{
				GameObject s = At(Go(side < 0 ? "WallLeft" : "WallRight", w.transform, BOX), 3f * side, 0);
				s.transform.localScale = new Vector3(1, height, 1);
				s.layer = wall;
			}
			return w;
		}
		// Applies each (field, value) pair through SceneKit.Set, in the order given.
		void Set(object o, params (string field, object value)[] fields)
		{
			foreach (var f in fields) SceneKit.Set(o, f.field, f.value);
		}

		AudioSource music = SceneKit.Add<AudioSource>("Music"), rainSFX = SceneKit.Add<AudioSource>("RainSFX");
		rainSFX.clip = new AudioClip { name = "Rain" };
		// Light1 to Light4. Index 0 goes to both the player and the GameController; indexes 0-3
		// fill light1-light4.
		Light[] lights = Enumerable.Range(1, 4).Select(i => SceneKit.Add<Light>("Light" + i)).ToArray();

		// Canvas: score, title, game UI, tutorial, result, pause, overlays, dialogs.
		GameObject canvasGo = Go("MainCanvas", null, typeof(Canvas), typeof(RectTransform));
		// Portrait reference size, 1080 wide by 1920 tall.
		canvasGo.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
		Transform canvas = canvasGo.transform;
		SceneKit.Shared(canvas);
		Canvas scoreCanvas = SceneKit.Add<Canvas>("ScoreCanvas");
		TextMeshProUGUI score = SceneKit.Label("Score", scoreCanvas.transform);
		GameObject abovePanel = Go("AbovePanel", scoreCanvas.transform);
		TextMeshProUGUI levelGame = SceneKit.Label("LevelGame", abovePanel.transform);

		GameObject title = Go("Title", canvas);
		SceneKit.Kids(Go("Logo", title.transform).transform, 2, "LogoPart", IMG);
		GameObject instruction = Go("Instruction", canvas);
		TextMeshProUGUI instruction1 = SceneKit.Label("Instruction1", instruction.transform), instruction2 = SceneKit.Label("Instruction2", instruction.transform);
		instruction1.text = "Tap to start";

		GameObject gameUI = Off("GameUI", canvas);
		GameObject starUIHolder = Go("StarUIHolder", gameUI.transform);
		GameObject[] starsUI = SceneKit.Kids(starUIHolder.transform, 3, "StarUI", IMG);
		// Every star icon starts hidden.
		foreach (GameObject s in starsUI) s.SetActive(false);
		TextMeshProUGUI coin = SceneKit.Label("Coin", gameUI.transform), addAmount = SceneKit.Label("AddAmount", gameUI.transform);

		GameObject tutorialUI = Off("Tutorial", canvas);
		GameObject[] hints = SceneKit.Kids(tutorialUI.transform, 5, "Hint", IMG);
		// Only the first two hints start visible; hints 2-4 are hidden.
		foreach (GameObject h in hints.Skip(2)) h.SetActive(false);
		GameObject continueTutorial = Off("ContinueTutorial", tutorialUI.transform);
		SceneKit.Label("ContinueText", continueTutorial.transform);

		GameObject pauseUI = Off("Pause", canvas);
		SceneKit.Label("PauseTitle", pauseUI.transform, "PAUSED");
		GameObject boostInstruction = Off("BoostInstruction", canvas);

		GameObject result = Off("Result", canvas);
		Transform res = result.transform;
		GameObject resultStory = Go("ResultStory", res), resultEndless = Off("ResultEndless", res);
		TextMeshProUGUI levelResult = SceneKit.Label("LevelResult", resultStory.transform);
		GameObject[] stars = SceneKit.Kids(resultStory.transform, 3, "Star", IMG);
		foreach (GameObject s in stars) s.SetActive(false);
		TextMeshProUGUI scoreResult = SceneKit.Label("ScoreResult", resultEndless.transform), hiScoreResult = SceneKit.Label("HiScoreResult", resultEndless.transform);
		GameObject win = Off("Win", res), lose = Off("Lose", res);
		GameObject rewardBtn = Off("RewardAdButton", win.transform), rewardBonusBtn = Off("RewardBonusAdButton", win.transform);
		GameObject unlockBird = Off("UnlockBird", win.transform);
		Image birdImage = SceneKit.Add<Image>("BirdImage", unlockBird.transform);
		GameObject rewardCoin = Off("RewardCoin", win.transform);
		Go("ClaimButton", rewardCoin.transform, IMG); Go("CoinIcon", rewardCoin.transform, IMG);
		SceneKit.Label("SpinCoinText", rewardCoin.transform, "+1 spin coin");
		TextMeshProUGUI replay = SceneKit.Label("ReplayText", lose.transform);
		GameObject retryAd = Off("RetryAdButton", lose.transform);
		// Button captions, so that `show` tells which result buttons are up.
		foreach (var (parent, n, caption) in new[] { (win, "NextButton", "Next"), (rewardBtn, "RewardAdText", "Watch ad: gems <sprite=2>"),
			(rewardBonusBtn, "RewardBonusAdText", "Watch ad: 3-star bonus <sprite=2>"), (lose, "ContinueButton", "Continue 100<sprite=2>"),
			(retryAd, "RetryAdText", "Watch ad: +4<sprite=4>"), (result, "HomeButton", "Home"),
			(unlockBird, "UnlockBirdText", "New bird rescued!") })
			SceneKit.Label(n, parent.transform, caption);
		TextMeshProUGUI totalCoinResult = SceneKit.Label("TotalCoinResult", res), earnedCoinResult = SceneKit.Label("EarnedCoinResult", res),
			gameOverResult = SceneKit.Label("GameOverResult", res), bonusEnergy = SceneKit.Label("BonusEnergy", res), bonusGem = SceneKit.Label("BonusGem", res);
		GameObject ratePanel = Off("RatePanel", res, ANI);
		SceneKit.Label("RateText", ratePanel.transform, "Rate us: 50 gems and 2 energy");
		GameObject watchAdPanel = Off("WatchAdPanel", res);
		GameObject fireWork = Off("FireWork", res, PS);
		// Three StarBlow systems, created as children of the result panel.
		ParticleSystem[] blowPS = SceneKit.Kids(res, 3, "StarBlow", PS).Select(g => g.GetComponent<ParticleSystem>()).ToArray();
		GameObject energyBar = Go("EnergyBar", res);

		Image black = Off("Black", canvas, IMG).GetComponent<Image>(), black2 = Off("Black2", canvas, IMG).GetComponent<Image>(),
			white = Off("White", canvas, IMG).GetComponent<Image>();

		OfferManager offer = SceneKit.Add<OfferManager>("OfferManager", canvas);
		GameObject offerPanel = Off("OfferPanel", offer.transform);
		Set(offer, ("offerBtn", Off("OfferButton", offer.transform, IMG)), ("offerPanel", offerPanel), ("messageText", SceneKit.Label("OfferText", offerPanel.transform)));

		EnergyManager energy = SceneKit.Add<EnergyManager>("EnergyManager");
		GameObject energyMenu = Off("EnergyUpgrade", energyBar.transform);
		Set(energy, ("barText", SceneKit.Label("EnergyText", energyBar.transform)), ("timerText", SceneKit.Label("EnergyTimer", energyBar.transform)),
			("notifyText", SceneKit.Label("EnergyNotify", energyBar.transform)), ("heartImg", Off("EnergyHeart", energyBar.transform, IMG).GetComponent<Image>()),
			("hearts", Off("Hearts", energyBar.transform)), ("currentMaxEnergyText", SceneKit.Label("MaxEnergyText", energyMenu.transform)),
			("upgradeAmountText", SceneKit.Label("UpgradeAmountText", energyMenu.transform)));
		// Reads back the label just stored in notifyText and hides it, so it starts off.
		SceneKit.Get<TextMeshProUGUI>(energy, "notifyText").gameObject.SetActive(false);

		// Camera: holder -> CameraFlow -> main camera with shake; walls ride with the camera; spikes below it.
		GameObject camHolder = Go("CamHolder", null);
		CameraFlow camFlow = SceneKit.Add<CameraFlow>("CameraFlow", camHolder.transform);
		// At sets z to 0, so the next line must run after it to put the camera at z -10, in front
		// of sprites at z 0.
		GameObject camGo = At(Go("Main Camera", camFlow.transform, typeof(Camera), typeof(CameraShake), typeof(AudioListener)), 0, 0, "MainCamera");
		camGo.transform.localPosition = new Vector3(0, 0, -10);
		Camera cam = camGo.GetComponent<Camera>();
		// The view is 10 units tall. On a 9:16 screen it is 5.625 units wide, so the walls at x ±3
		// sit just past the side edges.
		cam.orthographicSize = 5;
		// At y 7.46, above the top edge of the view at y 5.
		GameObject upperCollider = At(Go("UpperCollider", camFlow.transform, BOX), 0, 7.46f);
		GameObject verticalWall = SceneKit.Hidden(Walls("VerticalWall", camFlow.transform, 30));
		GameObject horizontalWall = Off("HorizontalWall", camFlow.transform);
		// Floor and ceiling at y -5 and 5 line up with the bottom and top edges of a size-5 view.
		foreach (var (n, y) in new[] { ("Floor", -5f), ("Ceiling", 5f), ("Back", 0f) }) At(Go(n, horizontalWall.transform, BOX), 0, y);
		// Spikes sit at world y -4, and the Spike child at local -1 lands at y -5, the bottom edge
		// of the view when the camera is at the origin.
		GameObject spikes = At(Go("Spikes", null), 0, -4);
		GameObject spike = At(Go("Spike", spikes.transform, BOX, typeof(SpikeController)), 0, -1, "Spike");

		// Player and its sprites.
		PlayerController player = At(Go("Player", null, RB, BOX, typeof(PlayerController)), 0, 0, "Player").GetComponent<PlayerController>();
		SpriteRenderer PSR(string n) => SceneKit.Add<SpriteRenderer>(n, player.transform);
		// Returns a new 16-slot array on each call, all null, so no two fields share an array.
		Sprite[] Sprites() => new Sprite[16];
		Set(player, ("sr", PSR("Sprite")), ("shieldSR", PSR("Shield")), ("shield2SR", PSR("Shield2")), ("boosterSR", PSR("Booster")),
			("booster2SR", PSR("Booster2")), ("lightSR", PSR("DeadLight")), ("deadSprites", Sprites()), ("burntSprites", Sprites()),
			("playerSprites", Sprites()), ("flapSprites", Sprites()), ("instruction", boostInstruction), ("light", lights[0].transform));
		// The DeadLight sprite starts hidden.
		SceneKit.Get<SpriteRenderer>(player, "lightSR").gameObject.SetActive(false);
		Set(camFlow, ("_transformPlayer", player.transform), ("_transformSpike", spikes.transform));

		// Effects and backgrounds.
		EffectController effects = SceneKit.Add<EffectController>("EffectController");
		Set(effects, ("blowPS", new ParticleSystem[5]), ("gemPS", new ParticleSystem[3]), ("feathers", new ParticleSystem[3]),
			("speedLine", Off("SpeedLine", effects.transform)),
			("explodeFX", SceneKit.Kids(effects.transform, 3, "Explode", typeof(BlowController)).Select(SceneKit.Hidden).ToArray()));
		SpriteRenderer background = SceneKit.Add<SpriteRenderer>("Background");
		background.color = Color.white;
		GameObject bgInSide = Go("BGInside", null);
		BackGroudController gears = SceneKit.Add<BackGroudController>("Gears", bgInSide.transform);
		gears._transformGear = SceneKit.Kids(gears.transform, 3, "Gear", SR).Select(g => g.transform).ToArray();
		Set(gears, ("windUpSFX", new AudioClip[1]));
		BGOutsideController outside = SceneKit.Add<BGOutsideController>("BGOutside");
		Set(outside, ("layers", SceneKit.Kids(outside.transform, 5, "Layer", SR).Select(g => g.transform).ToArray()));
		outside.gameObject.SetActive(false);
		BigLaserController bigLaser = SceneKit.Add<BigLaserController>("BigLaser", null, ANI, BOX, SR);
		Set(bigLaser, ("laserSR", bigLaser.GetComponent<SpriteRenderer>()), ("ps", new ParticleSystem[2]));
		GameObject rain = Off("Rain", null, PS);

		// Endless pools: 14 block types x 5 copies, the generator's children; the items Generate places.
		BlockGenerator gen = SceneKit.Add<BlockGenerator>("BlockGenerator");
		// Index i gives block type i / 5 (0-13) and copy i % 5. Types 0-5 get a "1" prefix: i = 7
		// gives "1Block2_2", and i = 33 gives "Block7_3".
		GameObject[] blocks = Enumerable.Range(0, 70).Select(i => Off((i / 5 < 6 ? "1" : "") + "Block" + (i / 5 + 1) + "_" + i % 5, gen.transform, BOX)).ToArray();
		// Every pooled block carries the Spike tag.
		foreach (GameObject b in blocks) b.tag = "Spike";
		GameObject cageMode = Off("CageMode", null);
		GameObject upperSpike = At(Go("UpperSpike", cageMode.transform, BOX), 0, 6, "Spike");
		// The first copy of each type is the prefab, taken from blocks[0], blocks[5] and so on up
		// to blocks[65].
		gen.blockPrefabs = Enumerable.Range(0, 14).Select(i => blocks[i * 5]).ToArray();
		Transform items = Go("Items", null).transform;
		gen.itemPrefabs = new[] { At(Off("Shield", items, BOX), 0, 0, "Shield"), At(Off("Booster", items, BOX), 0, 0, "Booster") };
		gen.gemPrefab = At(Off("Gem", null, BOX), 0, 0, "Gem");
		gen.spikePrefab = At(Off("SpikeWall", null, BOX, typeof(SpikeController)), 0, 0, "Spike");
		Set(gen, ("spikeContainer", Go("SpikeContainer", cageMode.transform).transform), ("block2", cageMode.transform), ("delta", 2.5f));

		// Story levels: a root per chapter and level (hidden; BlockGenerator shows the one played). Children 0-2 are
		// the stars, then the pieces, the key, and last the level's walls (never hidden by the generator).
		List<ButtonController> buttons = new List<ButtonController>();
		// Every button is recorded so its empty references can be reset once the scene is filled.
		ButtonController Button(string name, Transform parent, float x, float y, params (string, object)[] fields)
		{
			ButtonController b = At(Go(name, parent, BOX, typeof(ButtonController)), x, y).GetComponent<ButtonController>();
			Set(b, fields);
			buttons.Add(b);
			return b;
		}
		// 16 + 16 + 8 + 16 = 56 levels. This must match the chapter sizes in the Menu scene.
		int[] levelCount = { 16, 16, 8, 16 };
		GameObject[] chapters = new GameObject[4];
		GameObject cageLevel8 = null, level8Map = null;
		for (int c = 1; c <= 4; c++)
		{
			chapters[c - 1] = Go("Chapter" + c, null);
			for (int l = 1; l <= levelCount[c - 1]; l++)
			{
				Transform lv = Off("Level" + l, chapters[c - 1].transform).transform;
				// Star s sits at x = s - 2 and y = 2s + 4, which gives (-1, 6), (0, 8) and (1,
				// 10). They are made first so they become children 0-2.
				for (int s = 1; s <= 3; s++) At(Go(s + "Star", lv, BOX), s - 2, 2 * s + 4, "Star");
				// The pieces come after the stars and before the key, so the walls stay the last
				// child.
				if (c == 1 && l == 2) Pieces(lv);
				// Level 8 is the last level of chapter 3.
				if (c == 3 && l == 8)
				{
					cageLevel8 = Go("CageLevel8", lv);
					Button("BreakButton", cageLevel8.transform, 0, 2, ("isCageBroken", true));
				}
				// The key sits at y 14, above all three stars.
				At(Go("Key", lv, BOX), 0, 14, "Key");
				// The frame is 400 tall and is made last, so it is always the final child of the
				// level.
				GameObject frame = Walls("Frame", lv, 400);
				// Kept under the frame, and starts hidden.
				if (c == 3 && l == 8) level8Map = Off("Level8Map", frame.transform);
			}
		}
		Set(gen, ("chapters", chapters));

		// The level of the pieces (chapter 1 level 2): a cage with its bird, buttons, door, spears, cannon, lasers,
		// flamethrower, bomb, shield and booster.
		void Pieces(Transform lv)
		{
			GameObject cage = At(Go("Cage", lv), 1.5f, 3);
			CageTrigger cageTrigger = SceneKit.Add<CageTrigger>("CageTrigger", cage.transform, typeof(PolygonCollider2D), BOX);
			BirdFollow bird = SceneKit.Add<BirdFollow>("Bird", cageTrigger.transform, RB, BOX);
			// The caged bird is kinematic, so gravity and collisions do not move it.
			bird.GetComponent<Rigidbody2D>().isKinematic = true;
			Set(bird, ("sr", SceneKit.Add<SpriteRenderer>("BirdSprite", bird.transform)), ("index", 1),
				("deadSprites", Sprites()), ("playerSprites", Sprites()), ("flapSprites", Sprites()));
			Set(SceneKit.Add<CageDoor>("CageDoor", cage.transform, BOX), ("trigger", cageTrigger));

			GameObject door = At(Go("Door", lv, BOX), 0, 2);
			Button("DoorButton", lv, -1.5f, 1, ("obj", door), ("pressSFX", true), ("activeLaser", true));
			SpearShooter spears = At(Go("SpearShooter", lv, typeof(SpearShooter)), 2.5f, 2).GetComponent<SpearShooter>();
			GameObject spear = Go("Spear", spears.transform);
			// Only the tip carries the Spike tag; the Spear root has no collider.
			Go("SpearTip", spear.transform, BOX).tag = "Spike";
			// The target sits 3 units left of the shooter, at x -0.5 in the level.
			Set(spears, ("spear", spear.transform), ("target", At(Go("SpearTarget", spears.transform), -3, 0).transform));
			Button("SpearButton", lv, 1.5f, 1, ("isLast", true), ("spearShooters", new[] { spears }));
			CannonShooter cannon = At(Go("Cannon", lv, ANI, BOX, typeof(CannonShooter)), -2.5f, 4).GetComponent<CannonShooter>();
			Go("Barrel", cannon.transform, SR);
			foreach (GameObject ball in SceneKit.Kids(Go("Balls", cannon.transform).transform, 3, "Sphere", RB, BOX)) ball.tag = "Spike";
			Set(cannon, ("shootOnSight", true));
			laserController laser = At(Go("Laser", lv, ANI, BOX, typeof(laserController)), 0, 5).GetComponent<laserController>();
			laser.tag = "Spike";
			// The tip shares the laser's position, (0, 5).
			Set(At(Go("LaserTip", lv, typeof(LaserTipController)), 0, 5).GetComponent<LaserTipController>(), ("ctr", laser));
			Button("LaserButton", lv, 0, 3, ("obj", laser.gameObject));
			FlameThrowerController flame = At(Go("FlameThrower", lv, ANI, BOX, typeof(FlameThrowerController)), 2.5f, 5).GetComponent<FlameThrowerController>();
			Set(flame, ("firePS", SceneKit.Add<ParticleSystem>("Fire", flame.transform)));
			Button("FlameButton", lv, 2, 3, ("obj", flame.gameObject));
			At(Go("Bomb", lv, ANI, BOX, typeof(BombController)), 0, 0.5f);
			At(Go("ShieldItem", lv, BOX), -1, 6, "Shield");
			At(Go("BoosterItem", lv, BOX), 1, 6, "Booster");
		}

		GameController gc = SceneKit.Add<GameController>("GameController");
		gc.mainCanvas = canvasGo.GetComponent<Canvas>();
		gc.scoreCanvas = scoreCanvas;
		gc.resultUI = res; gc.gameUI = gameUI.transform; gc.titleUI = title.transform; gc.spike = spike.transform; gc.pauseUI = pauseUI.transform;
		gc.text_score = score; gc.text_coin = coin; gc.text_addAmount = addAmount; gc.text_instruction1 = instruction1; gc.text_instruction2 = instruction2;
		gc.text_scoreResult = scoreResult; gc.text_hiScoreResult = hiScoreResult; gc.text_totalCoinResult = totalCoinResult;
		gc.text_earnedCoinResult = earnedCoinResult; gc.text_gameOverResult = gameOverResult; gc.text_levelResult = levelResult;
		gc.text_levelGame = levelGame; gc.replayBtnText = replay; gc.bonusEnergyText = bonusEnergy; gc.bonusGemText = bonusGem;
		gc.bgMusic = music; gc.rainSFX = rainSFX; gc.backGroundSR = background;
		gc.instruction = instruction; gc.rain = rain; gc.ratePanel = ratePanel; gc.watchAdPanel = watchAdPanel;
		Set(gc, ("light1", lights[0]), ("light2", lights[1]), ("light3", lights[2]), ("light4", lights[3]), ("upperSpike", upperSpike.transform),
			("cage", cageMode.transform), ("horizontalWall", horizontalWall), ("verticalWall", verticalWall), ("resultStory", resultStory),
			("resultEndless", resultEndless), ("resultWinUI", win), ("resultLoseUI", lose), ("unlockBird", unlockBird), ("tutorialUI", tutorialUI),
			("abovePanelUI", abovePanel), ("starUIHolder", starUIHolder), ("fireWorkPS", fireWork), ("retryBtnAd", retryAd),
			("rewardBtnAd", rewardBtn), ("rewardBonusBtnAd", rewardBonusBtn), ("continueTutorial", continueTutorial), ("rewardCoin", rewardCoin),
			("stars", stars), ("blowPS", blowPS), ("starPopUpSFX", new AudioClip[3]), ("thunderSFX", new AudioClip[3]), ("music", new AudioClip[4]),
			("birdUnlockedImage", birdImage), ("birdSprites", Sprites()), ("starsUI", starsUI.Select(s => s.transform).ToArray()),
			("energyManager", energy), ("black", black), ("black2", black2), ("white", white), ("upperCollider", upperCollider.transform),
			("camHolder", camHolder.transform), ("bgInSide", bgInSide), ("bgOutSide", outside.gameObject), ("cageLevel8", cageLevel8),
			("level8Chapter3Map", level8Map), ("mainCam", cam));

		// Fill runs before the resets below, so whatever it puts in those button fields is
		// replaced by null.
		SceneKit.Fill();
		// References the scene leaves empty, which the scripts test for null.
		foreach (ButtonController b in buttons)
			Set(b, ("nextButton", null), ("collapseSFX", null), ("playThisClip", null));
	}
}
