/*
 * Routes the game's ads, purchases, sharing, leaderboards and sign-in through one singleton that
 * survives scene loads. Awake keeps the first instance and destroys any later copy. Start runs
 * only on the kept instance: it keeps AdsManager alive, starts AdMob and registers the product
 * catalogue with Unity IAP. A rewarded ad is requested with a placement string, which is stored
 * until AdsManager calls OnRewardedAd; that method then runs the placement's handler. Purchases
 * end in ProcessPurchase, which picks the receiving manager from the product id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Facebook.Unity;

/// <summary>
/// The hub the scripts call for ads, purchases, share, store link, leaderboard and sign-in. Lives for
/// the whole run (made in the Loader scene next to AdsManager and FBManager). It is also the Unity IAP
/// store listener and pays each finished rewarded ad or purchase to the handler that asked for it.
/// </summary>
public class Support : MonoBehaviour, IStoreListener {
	public static Support Instance { get; set; }

	/// <summary>
	/// UpdatePopup's update button opens this address through OpenURL.
	/// </summary>
	public string link_ANDROID = "https://play.google.com/store/apps";

	// Board 0 is the story stars, 1 to 3 the endless modes (Inferno, Dark Rain, Caged).
	[SerializeField] string[] leaderboardIDs = { "story_stars", "endless_inferno", "endless_darkrain", "endless_caged" };

	// Consumables: energy and gem packs. Non-consumables: no ads, chapters, birds 10 to 12.
	static readonly string[] consumableIDs = {
		"HeroParrot_EnergyPack1", "HeroParrot_EnergyPack2", "HeroParrot_EnergyPack3", "HeroParrot_EnergyPack4", "HeroParrot_EnergyPack5",
		"HeroParrot_coins_1", "HeroParrot_coins_2", "HeroParrot_coins_3", "HeroParrot_coins_4", "HeroParrot_coins_5"
	};
	static readonly string[] nonConsumableIDs = {
		"HeroParrot_NoAds", "HeroParrot_Chapter3", "HeroParrot_Chapter4", "HeroParrot_Chapter3_Chapter4",
		"HeroParrot_player10", "HeroParrot_player11", "HeroParrot_player12"
	};

	/// <summary>
	/// Both stay null until OnInitialized runs. Purchase and Restore check them and give up while
	/// the store is not ready.
	/// </summary>
	IStoreController storeController;
	IExtensionProvider storeExtensions;

	// The placement of the rewarded ad being shown; OnRewardedAd pays its handler.
	string rewardedPlacement = string.Empty;

	private void Awake() {
		// A second Support, for instance from the Loader scene being loaded again, removes its own
		// object. The first instance therefore keeps its store connection and the pending
		// placement.
		if (Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Start() {
		// The copy destroyed in Awake must not start ads or purchasing a second time.
		if (Instance != this) {
			return;
		}
		// AdsManager is kept across scene loads together with this object, because every ad call
		// below goes through AdsManager.Instance.
		DontDestroyOnLoad(AdsManager.Instance.gameObject);
		AdsManager.Instance.InitAdmobAd();
		InitPurchasing();
	}

	#region Ads
	public void ShowBanner() {
		AdsManager.Instance.ShowBanner();
	}

	public void HideBanner() {
		AdsManager.Instance.HideBanner();
	}

	public void ShowInterstitialAd() {
		AdsManager.Instance.ShowIntersititalAd();
	}

	public bool IsRewardedAdInit() {
		return AdsManager.Instance.IsAdInit();
	}

	public void ShowRewardedAd(string placement) {
		// No placement is stored on this path, so nothing is paid later for the refused request.
		if (!IsRewardedAdInit()) {
			MessageDialog.Instance.ShowMessage("<size=40>You need some Wifi to continue the adventure");
			return;
		}
		Debug.Log("SHOW REWARDED AD " + placement);
		// Only one placement is remembered. If a second request comes before the first ad ends, it
		// overwrites the first, and only the second handler runs.
		rewardedPlacement = placement;
		AdsManager.Instance.ShowRewardedAd();
	}

	/// <summary>
	/// Called by AdsManager when a rewarded ad finished; pays the handler of the remembered placement once.
	/// </summary>
	public void OnRewardedAd() {
		string placement = rewardedPlacement;
		// The placement is cleared before dispatch, so a repeated report for the same ad falls
		// through the switch with an empty placement and pays nothing.
		rewardedPlacement = string.Empty;
		Debug.Log("REWARDED AD DONE " + placement);
		switch (placement) {
			case "RETRY_AD":
				GameController.Instance.OnRetryAd();
				break;
			case "REWARD_COIN_3STARS_COMPLETED":
				GameController.Instance.OnReward();
				break;
			case "REWARD_ENERGY_PANEL3":
				// OfferManager also uses this placement in the Game scene, where there is no
				// MenuController; there the reward goes to EnergyManager.EnergyRefill with 5.
				if (MenuController.Instance != null) {
					MenuController.Instance.OnRewardEnergy();
				}
				else {
					EnergyManager.Instance.EnergyRefill(5);
				}
				break;
			case "REWARD_COIN_PANEL3":
				MenuController.Instance.OnRewardCoinAd();
				break;
			case "REWARD_COIN_STORE":
				StoreController.Instance.OnAd();
				break;
			case "CONTINUE_MINIGAME_THEDEFENDER":
				MiniGameEagleAttack_GameController.Instance.OnContinue();
				break;
			case "CONTINUE_MINIGAME_FLAPPYDUNK":
				MiniGame_FlappyDunk_GameController.Instance.OnContinue();
				break;
		}
	}
	#endregion

	#region Purchase
	void InitPurchasing() {
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (string id in consumableIDs) {
			builder.AddProduct(id, ProductType.Consumable);
		}
		foreach (string id in nonConsumableIDs) {
			builder.AddProduct(id, ProductType.NonConsumable);
		}
		// Unity IAP answers through OnInitialized or OnInitializeFailed on this object.
		UnityPurchasing.Initialize(this, builder);
	}

	public void Purchase(string id) {
		Debug.Log("PURCHASE " + id);
		if (storeController == null) {
			MessageDialog.Instance.ShowMessage("<size=50>The store is not ready yet");
			return;
		}
		storeController.InitiatePurchase(id);
	}

	public void Restore() {
		if (storeExtensions == null) {
			return;
		}
		storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result => {
			Debug.Log("RESTORE " + result);
		});
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		Debug.Log("IAP INITIALIZED");
		storeController = controller;
		storeExtensions = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.Log("IAP INIT FAILED " + error);
	}

	/// <summary>
	/// A purchase that went through pays by its id.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		string id = e.purchasedProduct.definition.id;
		Debug.Log("PURCHASED " + id);
		// Order matters here: the combined chapter id also starts with "HeroParrot_Chapter", so it
		// must be caught first, because its suffix "3_Chapter4" would make int.Parse throw.
		if (id == "HeroParrot_NoAds") {
			MenuController.Instance.OnRemoveAds();
		}
		else if (id == "HeroParrot_Chapter3_Chapter4") {
			LevelSelector.Instance.OnPurchaseBoth();
		}
		else if (id.StartsWith("HeroParrot_Chapter")) {
			// For "HeroParrot_Chapter4" the text after the prefix is "4", so OnPurchaseChapter(4)
			// is called.
			LevelSelector.Instance.OnPurchaseChapter(int.Parse(id.Substring("HeroParrot_Chapter".Length)));
		}
		else if (id.StartsWith("HeroParrot_player")) {
			Selector.Instance.OnPurchase(id);
		}
		else if (id.StartsWith("HeroParrot_EnergyPack")) {
			EnergyManager.Instance.OnPurchaseEnergy(id);
		}
		else if (id.StartsWith("HeroParrot_coins_")) {
			StoreController.Instance.OnPurchase(id);
		}
		// Complete is returned for every id, including one that no branch matches, so the store
		// records each purchase as delivered.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
		Debug.Log("PURCHASE FAILED " + product.definition.id + " " + reason);
		MessageDialog.Instance.ShowMessage("<size=50>Purchase failed\n<size=40>" + reason);
	}
	#endregion

	#region Links, share, leaderboard, log-in
	public void OpenURL(string url) {
		Application.OpenURL(url);
	}

	public void Share() {
		FBManager.Instance.ShareLink();
	}

	public void SubmitScore(int score, int board) {
		// board indexes leaderboardIDs, so it must be 0 to 3.
		Social.ReportScore(score, leaderboardIDs[board], success => {
			Debug.Log("SUBMIT SCORE " + score + " TO " + leaderboardIDs[board] + ": " + success);
		});
	}

	public void ShowLeaderBoard() {
		if (Social.localUser.authenticated) {
			Social.ShowLeaderboardUI();
			return;
		}
		// When not signed in, this signs in first and opens the boards only if that succeeds; a
		// refusal is only logged.
		Social.localUser.Authenticate(success => {
			Debug.Log("LEADERBOARD LOGIN " + success);
			if (success) {
				Social.ShowLeaderboardUI();
			}
		});
	}

	public void LoginFB() {
		FB.LogInWithReadPermissions(new List<string> { "public_profile" }, result => {
			Debug.Log("FB LOGIN " + (result.Cancelled ? "CANCELLED" : result.Error));
		});
	}
	#endregion
}
