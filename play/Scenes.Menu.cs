// The Menu scene as its scene file would hold it: the menu pages, the boards, and the panels (hidden at start).
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

static partial class Scenes
{
	public static void Menu()
	{
		// Deactivates the component's object but returns the component, so it can be nested inside
		// a Set call.
		T Off<T>(T c) where T : Component { c.gameObject.SetActive(false); return c; }
		// Animator is always first in the component list; with no extra types the panel carries
		// only the Animator.
		GameObject Panel(string name, Transform parent, params Type[] c) => Hidden(Make(name, parent, c.Prepend(typeof(Animator)).ToArray()));
		// Each child is made with an Image, so GetComponent finds one on each, giving an array of
		// length n.
		Image[] Images(Transform parent, int n, string name) => Kids(parent, n, name, typeof(Image)).Select(g => g.GetComponent<Image>()).ToArray();
		// A hidden notice whose children are 0 a backing image, 1 the message, 2 a lock image.
		Transform Notice(string name, Transform parent, string message)
		{
			Transform t = Hidden(Make(name, parent)).transform;
			Make("Panel", t, typeof(Image)); Label("Message", t, message); Make("Lock", t, typeof(Image));
			return t;
		}

		// Made first: their Start runs before MenuController's, which shows messages and pays energy.
		Shared();
		// Panels sit directly under the canvas, beside MenuUI rather than inside it; MenuUI later
		// becomes menu.menuUI.
		Transform ui = Make("Canvas").transform;
		Transform main = Make("MenuUI", ui).transform;

		// The notify label and heart image start inactive through Off, and the Hearts group starts
		// hidden.
		EnergyManager energy = Add<EnergyManager>("EnergyManager", main);
		Set(energy, "barText", Label("EnergyBar", energy.transform));
		Set(energy, "timerText", Label("EnergyTimer", energy.transform));
		Set(energy, "notifyText", Off(Label("EnergyNotify", energy.transform)));
		Set(energy, "heartImg", Off(Add<Image>("Heart", energy.transform)));
		Set(energy, "hearts", Hidden(Make("Hearts", energy.transform)));
		// The energy panel is a canvas child, apart from the energy bar in MenuUI.
		GameObject energyPanel = Panel("EnergyPanel", ui);
		Set(energy, "currentMaxEnergyText", Label("MaxEnergy", energyPanel.transform));
		Set(energy, "upgradeAmountText", Label("UpgradePrice", energyPanel.transform));

		UpdatePopup update = Add<UpdatePopup>("UpdatePopup", ui);
		GameObject updatePanel = Panel("UpdatePanel", ui);
		Label("UpdateMessage", updatePanel.transform, "A new version is available");
		Set(update, "popup", updatePanel);
		Set(update, "latestVersion", "99.0");
		Set(update, "news", "Claim your daily reward and spin the lucky wheel!");
		OfferManager offer = Add<OfferManager>("OfferManager", ui);
		// The same hidden button goes to OfferManager as an object and to MenuController as a
		// transform.
		GameObject offerBtn = Hidden(Make("OfferBtn", main));
		Label("OfferLabel", offerBtn.transform, "Offer");
		GameObject offerPanel = Panel("OfferPanel", ui);
		Set(offer, "offerBtn", offerBtn);
		Set(offer, "offerPanel", offerPanel);
		Set(offer, "messageText", Label("OfferMessage", offerPanel.transform));
		// With a null parent these services sit at the scene root, outside the canvas.
		Make("Services", null, typeof(CheckInternet), typeof(DateTime2), typeof(PlayGame));

		Loading loading = Add<Loading>("Loading", ui);
		// The loading screen starts hidden; its Black image carries two Piece images.
		Transform screen = Hidden(Make("Screen", loading.transform)).transform;
		loading.sword = Make("Sword", screen, typeof(Image)).transform;
		loading.black = Add<Image>("Black", screen);
		Images(loading.black.transform, 2, "Piece");
		BackGroudController gears = Add<BackGroudController>("Gears", ui);
		// Three gears, handed over as their transforms.
		gears._transformGear = Kids(gears.transform, 3, "Gear").Select(g => g.transform).ToArray();
		// A one-slot clip array with the slot left empty.
		Set(gears, "windUpSFX", new AudioClip[1]);

		// Chapter pages of 16, 16, 8 and 16 levels; each level's children: 2 the lock, 3 the star row.
		GameObject chapters = Panel("LevelSelector", ui, typeof(LevelSelector));
		LevelSelector selectorOfLevels = chapters.GetComponent<LevelSelector>();
		// Four backgrounds, one for each chapter page.
		Set(selectorOfLevels, "backGrounds", Images(chapters.transform, 4, "ChapterBG"));
		Transform container = Make("Chapters", chapters.transform).transform;
		// 16 + 16 + 8 + 16 gives 56 levels in all.
		int[] sizes = { 16, 16, 8, 16 };
		for (int c = 0; c < 4; c++)
		{
			GameObject[] level = Kids(Make("Chapter" + (c + 1), container).transform, sizes[c], "Level");
			for (int l = 0; l < sizes[c]; l++)
			{
				// Number and Button come first so the lock and star row take the child indices
				// named above.
				Make("Number", level[l].transform); Make("Button", level[l].transform);
				// Chapter 3, level 8 (c = 2, l = 7) reads "3-8 locked".
				Label("Lock", level[l].transform, (c + 1) + "-" + (l + 1) + " locked");
				Images(Make("Stars", level[l].transform).transform, 3, "Star");
			}
		}
		Set(selectorOfLevels, "container", container);
		Set(selectorOfLevels, "messagePanel", Notice("StarGate", chapters.transform, ""));
		// Only chapters 3 and 4 get a purchase panel, each with a message and two buttons, bound
		// to purchasePanelC3 and purchasePanelC4.
		for (int c = 3; c <= 4; c++)
		{
			GameObject buy = Panel("PurchaseC" + c, chapters.transform);
			Label("Message", buy.transform, "Unlock chapter " + c);
			Kids(Make("Buttons", buy.transform).transform, 2, "Button");
			Set(selectorOfLevels, "purchasePanelC" + c, buy.transform);
		}
		// One entry per chapter, in the same order as sizes.
		Set(selectorOfLevels, "chapterRequirement", new[] { 0, 30, 70, 90 });

		GameObject infoPanel = Panel("LevelInfo", ui, typeof(LevelInfo));
		LevelInfo info = infoPanel.GetComponent<LevelInfo>();
		Set(info, "title", Label("Title", infoPanel.transform));
		Set(info, "amount", Label("Cost", infoPanel.transform));
		Set(info, "best", Label("Best", infoPanel.transform));
		// Three star images, as on each level.
		Set(info, "stars", Images(Make("Stars", infoPanel.transform).transform, 3, "Star"));

		// Birds 0-9 for gems (child 2 the lock with its price, 3 "not rescued yet"), 10-12 by purchase, then two arrows.
		GameObject birds = Panel("Selector", ui, typeof(Selector));
		Selector selector = birds.GetComponent<Selector>();
		selector.container = Make("Container", birds.transform).transform;
		selector.holder = Make("Holder", selector.container).transform;
		foreach (GameObject bird in Kids(selector.holder, 13, "Bird"))
		{
			Make("Image", bird.transform, typeof(Image)); Make("Select", bird.transform);
			Label("Price", Make("Lock", bird.transform).transform);
			Hidden(Make("NotRescued", bird.transform));
		}
		// The arrows are made after the birds, so the birds keep holder indices 0 to 12.
		Kids(selector.holder, 2, "Arrow");

		GameObject store = Panel("Store", ui, typeof(StoreController));
		GameObject settingsPanel = Panel("Settings", ui, typeof(Settings));
		Settings settings = settingsPanel.GetComponent<Settings>();
		// The sound marker starts shown; the reset marker and the reset panel start hidden.
		settings.selected_sfx = Make("SoundOn", settingsPanel.transform);
		settings.selected_reset = Hidden(Make("ResetOn", settingsPanel.transform));
		settings.resetPanel = Hidden(Make("ResetPanel", settingsPanel.transform));

		// The daily reward board (five days, then one more child) with the spin wheel on the same object.
		GameObject board = Panel("DailyReward", ui, typeof(BullentineControlle), typeof(SpinWheelController));
		BullentineControlle daily = board.GetComponent<BullentineControlle>();
		Transform days = Make("Days", board.transform).transform;
		GameObject[] day = Kids(days, 6, "Day");
		for (int d = 0; d < 6; d++)
		{
			// Days sit 150 apart from -300, so day 5 (the sixth) lands at 450.
			day[d].transform.localPosition = new Vector3(-300 + 150 * d, 0);
			Make("Day", day[d].transform);
			// Only the first five days get a prize; day 2 reads "150<sprite=2>".
			Label("Prize", Make("Cover", day[d].transform, typeof(Image)).transform, d < 5 ? new[] { 20, 50, 150, 250, 300 }[d] + "<sprite=2>" : "");
			Hidden(Make("Highlight", day[d].transform));
		}
		Set(daily, "holder", days);
		Set(daily, "light", Hidden(Make("Light", board.transform)).transform);
		Set(daily, "timer", Make("Timer", board.transform).transform);
		Set(daily, "timerDailyRewardText", Label("Countdown", board.transform));
		Set(daily, "notifyText", Label("Notify", board.transform));
		Set(daily, "newsText", Label("News", board.transform));
		SpinWheelController wheel = board.GetComponent<SpinWheelController>();
		// The wheel panel starts hidden inside the board, which carries both controllers.
		GameObject wheelPanel = Hidden(Make("WheelPanel", board.transform));
		Set(wheel, "wheelPanel", wheelPanel);
		Set(wheel, "wheel", Make("Wheel", wheelPanel.transform).transform);
		Set(wheel, "spinCoinText", Label("SpinCoins", wheelPanel.transform));

		// Nine hidden steps; step 4 has a nested child 1/1 the tutorial hides while the wheel spins.
		MenuTutorial tutorial = Add<MenuTutorial>("MenuTutorial", ui);
		// These four tutorial objects are made before the steps.
		foreach (string f in new[] { "skipBtn", "bg", "nextBtn", "panel" })
			Set(tutorial, f, Hidden(Make(f, tutorial.transform)));
		GameObject[] steps = Kids(tutorial.transform, 9, "Step", typeof(TextMeshProUGUI));
		// Step 4 gets two parts, and the second of those gets two parts of its own.
		Kids(Kids(steps[4].transform, 2, "Part")[1].transform, 2, "Part");
		// Step 2 (i = 2) reads "tutorial 3/9"; every step starts inactive.
		for (int i = 0; i < 9; i++) { steps[i].GetComponent<TextMeshProUGUI>().text = "tutorial " + (i + 1) + "/9"; steps[i].SetActive(false); }
		Set(tutorial, "tutorials", steps);
		Set(tutorial, "spinWheel", wheel);

		GameObject quit = Panel("QuitUI", ui, typeof(QuitController));
		Label("QuitMessage", quit.transform, "Do you want to quit?");
		GameObject rate = Panel("RateUI", ui, typeof(RateController));
		GameObject rate2 = Panel("RateUI2", ui);

		MenuController menu = Add<MenuController>("MenuController", ui);
		menu.menuUI = main.gameObject;
		menu.quitUI = quit;
		menu.rateUI = rate;
		menu.rateUI2 = rate2;
		menu.rateTitle1 = Label("Greeting", rate.transform);
		// Each rate panel gets its own Greeting label.
		menu.rateTitle2 = Label("Greeting", rate2.transform);
		menu.continueBtn = Make("ContinueBtn", main);
		menu.currentLevel = Label("Continue", menu.continueBtn.transform);
		menu.bullentineNotifier = Hidden(Make("DailyNotifier", main));
		Label("Mark", menu.bullentineNotifier.transform, "!");
		menu.eagle = Hidden(Make("Eagle", ui));
		// Two gem labels, one on the menu and one in the store, both updated through the same
		// array.
		menu.totalCoinBoards = new[] { Label("Gems", main), Label("Gems", store.transform) };
		menu.currentStarsBoard = Label("Stars", main);
		menu.bestScoreEndlessBoard = Label("EndlessBest", main);
		menu.backGround = Add<Image>("Background", ui);
		menu.blurBG = Add<Image>("Blur", ui);
		// Thirteen slots, one per bird in the selector.
		menu.playerSprites = new Sprite[13];
		menu.playerSprites2 = new Sprite[13];
		Set(menu, "dot", Make("Dot", main, typeof(Image)).transform);
		// The endless strip: modes 1-3 hidden behind their locks until unlocked.
		Transform strip = Make("EndlessModes", main).transform;
		Set(menu, "modeContainer", strip);
		for (int m = 1; m <= 3; m++)
		{
			// Fields mode1 to mode3 and mode1Lock to mode3Lock; each mode starts hidden while its
			// lock shows.
			Set(menu, "mode" + m, Hidden(Make("Mode" + m, strip)).transform);
			Set(menu, "mode" + m + "Lock", Make("Mode" + m + "Lock", strip).transform);
		}
		Set(menu, "endlessLockPanel", Notice("EndlessLock", main, "Get 20<sprite=3> in a chapter to unlock Endless Mode"));
		Set(menu, "offerBtn", offerBtn.transform);
		// Carousel pages: 0 story, 1 endless, 2 and 3 the mini-games.
		GameObject[] pages = Kids(main, 4, "Page");
		// Page 0 stays shown at its own position; pages 1 to 3 are hidden and spaced 1062 apart,
		// page 3 at 3186.
		for (int p = 1; p < 4; p++) { pages[p].SetActive(false); pages[p].transform.localPosition = new Vector3(1062 * p, 0); }
		Set(menu, "_transformMode", pages.Select(g => g.transform).ToArray());
		Set(menu, "levelSelector", selectorOfLevels);
		Set(menu, "levelInfo", info);
		Set(menu, "spinWheel", wheel);
		// panels[7] is the energy panel (its ad closes it), panels[9] the daily board with the wheel.
		menu.panels = new[] { settingsPanel, store, birds, chapters, infoPanel, quit, rate, energyPanel, offerPanel, board, rate2, updatePanel };
		// Runs once every object and field above has been made.
		Fill();
	}
}
