// What the Loader and Intro scene files would hold, made in code; RegisterAll names every scene.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

static partial class Scenes
{
	public static void RegisterAll()
	{
		EngineHost.RegisterScene("Loader", Loader);
		EngineHost.RegisterScene("Intro", Intro);
		EngineHost.RegisterScene("Menu", Menu);
		EngineHost.RegisterScene("Game", Game);
		EngineHost.RegisterScene("MiniGame_TheDefender", MiniGame_TheDefender);
		EngineHost.RegisterScene("MiniGame_FlappyDunk", MiniGame_FlappyDunk);
	}

	// The first scene: the Loader script and the services that live for the whole run.
	public static void Loader()
	{
		Add<global::Loader>("Loader");
		Make("Services", null, typeof(AdsManager), typeof(FBManager), typeof(Support));
		Fill();
	}

	// The prologue (eight scenes, the first eight children of IntroController) and the chapter intros.
	public static void Intro()
	{
		Transform canvas = Make("Canvas", null, typeof(Canvas)).transform;
		Shared(canvas);

		IntroController intro = Add<IntroController>("IntroController");
		Transform root = intro.transform;
		Transform[] s = Kids(root, 8, "Scene", typeof(Animator)).Select(g => Hidden(g).transform).ToArray();

		GameObject story = Hidden(Make("StoryPanel", canvas));
		GameObject start = Hidden(Make("StartButton", canvas));
		GameObject tap = Label("TapText", canvas, "Tap!").gameObject;
		Set(intro, "storyPanel", story);
		Set(intro, "storyText", Add<TextMeshProUGUI>("StoryText", story.transform));
		Set(intro, "nextBtn", Hidden(Make("NextButton", story.transform)));
		Set(intro, "skipBtn", Hidden(Make("SkipButton", canvas)));
		Set(intro, "startButton", start);
		Set(intro, "prologueText", Add<TextMeshProUGUI>("PrologueText", start.transform));
		Set(intro, "tapText", tap);
		Set(intro, "black", Add<Image>("Black", canvas));
		Set(intro, "touchIcon", Add<Image>("TouchIcon", canvas));
		Set(intro, "dontTouchIcon", Add<Image>("DontTouchIcon", canvas));
		Set(intro, "scene1Lines", new List<string> { "(scene 1, line 1)", "(scene 1, line 2)" });

		// Scene 1: night to morning, the props that react to taps, the butterflies, the eagle passing.
		Set(intro, "sun", Make("Sun", s[0]).transform);
		Set(intro, "moon", Make("Moon", s[0]).transform);
		Set(intro, "shakingTree_ani", Add<Animator>("Tree", s[0]));
		Set(intro, "shakingBush_Ani", Add<Animator>("Bush", s[0]));
		Set(intro, "eagle_Ani", Add<Animator>("Eagle", s[0]));
		Set(intro, "sunShaft1", Add<Image>("SunShaft1", s[0]));
		Set(intro, "sunShaft2", Add<Image>("SunShaft2", s[0]));
		Hidden(Get<Image>(intro, "sunShaft1").gameObject);
		Hidden(Get<Image>(intro, "sunShaft2").gameObject);
		Set(intro, "bflies", Kids(s[0], 5, "Butterfly").Select(g => g.transform).ToArray());
		Set(intro, "bflyPos", Enumerable.Range(0, 5).Select(i => new Vector2(-200 + 100 * i, 300)).ToArray());

		// Scenes 2 and 3: the eagle attack.
		Set(intro, "birdImage", Add<Image>("Bird", s[1]));
		Animator birdAttack = Add<Animator>("BirdAttack", s[2]);
		birdAttack.enabled = false;
		Set(intro, "birdAttack", birdAttack);
		Set(intro, "eagle", Add<Animator>("Eagle", s[2], typeof(Eagle)));
		Set(intro, "eagleLeg", Add<Animator>("EagleLeg", s[2]));
		Set(intro, "eagleRightLeg", Make("EagleRightLeg", s[2]).transform);
		Set(intro, "bird2", Make("Bird2", s[2], typeof(Animator)).transform);

		// Scene 5: the cage; taps bounce the bird into the walls (layer Wall) until the hinge lets go.
		// No gravity: the hinge and the cage floor hold them, and the stand-in has no joints or contacts.
		Set(intro, "sceneAni", s[4].GetComponent<Animator>());
		GameObject cage = Make("Cage", s[4], typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(Animator));
		GameObject bird = Make("Bird", s[4], typeof(Rigidbody2D), typeof(Animator), typeof(Image));
		foreach (Rigidbody2D rb in new[] { cage.GetComponent<Rigidbody2D>(), bird.GetComponent<Rigidbody2D>() })
		{
			rb.isKinematic = true;
			rb.gravityScale = 0;
		}
		foreach (int side in new[] { -1, 1 })
		{
			GameObject wall = Make(side < 0 ? "WallLeft" : "WallRight", s[4], typeof(BoxCollider2D));
			wall.layer = LayerMask.NameToLayer("Wall");
			wall.transform.localPosition = new Vector3(side * 16.5f, 0, 0);
			wall.GetComponent<BoxCollider2D>().size = new Vector2(30, 100000);
		}
		Set(intro, "cageRB", cage.GetComponent<Rigidbody2D>());
		Set(intro, "cageAni", cage.GetComponent<Animator>());
		Set(intro, "cage", cage);
		Set(intro, "cage2", Make("Cage2", s[4]));
		Set(intro, "blurBG", Make("BlurBG", s[4]));
		Set(intro, "birdRB", bird.GetComponent<Rigidbody2D>());
		Set(intro, "birdAni", bird.GetComponent<Animator>());
		Set(intro, "birdS5", bird.transform);
		Set(intro, "birdImaegS6", bird.GetComponent<Image>());

		// Scene 6: the bird walks out.
		Set(intro, "scene6Ani", s[5].GetComponent<Animator>());
		Set(intro, "birdRB_s6", Add<Rigidbody2D>("Bird", s[5]));

		// The chapter intros, after the prologue's eight children.
		GameObject c2 = Hidden(Make("Chapter2_Scene1", root, typeof(Scene1_c2_Trigger)));
		Make("Dark", c2.transform);
		Set(c2.GetComponent<Scene1_c2_Trigger>(), "thunderSFX", new AudioClip[2]);
		Set(c2.GetComponent<Scene1_c2_Trigger>(), "light1", Add<Light>("Light", c2.transform));
		Set(c2.GetComponent<Scene1_c2_Trigger>(), "rainSFX", Add<AudioSource>("Rain", c2.transform));
		Set(intro, "scenes2", new List<GameObject> { c2, Hidden(Make("Chapter2_Scene2", root)) });
		GameObject enemy = Hidden(Make("Enemy", root, typeof(Scene3_Trigger)));
		Set(enemy.GetComponent<Scene3_Trigger>(), "thunderSFX", new AudioClip[2]);
		Set(intro, "scenes3", new List<GameObject> { enemy, Hidden(Make("EagleLaser", root)), Hidden(Make("Ending", root, typeof(Intro_Ending_Trigger))) });
		Set(intro, "scenes4", new List<GameObject> { Hidden(Make("Chapter3_Scene1", root)) });
		Fill();
	}
}
