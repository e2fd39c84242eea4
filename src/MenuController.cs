/*
 * Runs the main menu. Start reads saved progress and flags from PlayerPrefs to fill the coin,
 * star, level and best score boards, unlock endless modes and show one-shot messages. After a
 * short delay it plays the title and checks the internet connection, then pushes at most one
 * offer. Input comes two ways: public methods wired to UI buttons, and Update, which turns
 * horizontal swipes into moves across four mode pages and turns Escape into closing the first open
 * panel. Coins, energy, chapter, level and mode are written to PlayerPrefs before a scene is
 * loaded. The bool flags isStarting, canSwipe, canChange and the two ad click flags block repeated
 * input while a load or coroutine is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using System;
using Facebook.Unity;
using UnityEngine.Advertisements;
using TMPro;
using UnityEngine.Purchasing.Security;

public class MenuController : MonoBehaviour {

    /// <summary>
    /// eagle is shown by CallEagle and hidden again 2.5 seconds later. bullentineNotifier is turned
    /// on by CheckDailyReward or UpdateBullentineNotifier and turned off only by
    /// HideBullentineNotifier.
    /// </summary>
    public GameObject menuUI, quitUI, rateUI, rateUI2, continueBtn, bullentineNotifier, eagle;
	/// <summary>
	/// UpdateAllCoinBoard writes every entry and then gives entry 1 a sprite prefix, so this array
	/// needs at least two boards.
	/// </summary>
	public TextMeshProUGUI[] totalCoinBoards;
    public TextMeshProUGUI hiScoreBoard;
    public TextMeshProUGUI currentLevel;
    public TextMeshProUGUI currentStarsBoard;
    public TextMeshProUGUI bestScoreEndlessBoard;

    public TextMeshProUGUI rateTitle1, rateTitle2;

	[SerializeField]
	private Transform dot;

	[SerializeField]
	private Transform modeContainer;

	[SerializeField]
	private Transform mode1Lock;

	[SerializeField]
	private Transform mode2Lock;

	[SerializeField]
	private Transform mode3Lock;

	[SerializeField]
	private Transform mode1;

	[SerializeField]
	private Transform mode2;

	[SerializeField]
	private Transform mode3;

	[SerializeField]
	private Transform mainContainer;

	[SerializeField]
	private Transform mainStory;

	[SerializeField]
	private Transform mainEndless;

	[SerializeField]
	private Transform swipeButton;

	[SerializeField]
	private Transform swipeButton2;

	[SerializeField]
	private Transform endlessLockPanel;

	[SerializeField]
	private Transform offerBtn;

	[SerializeField]
	private AudioClip startSFX;

	[SerializeField]
	private AudioClip swipeSFX;

	[SerializeField]
	private AudioClip titleSFX;

	[SerializeField]
	private AudioClip successSFX;

	[SerializeField]
	private AudioSource themeMusic;

	[SerializeField]
	private Animator titleAni;

    [SerializeField]
    private LevelInfo levelInfo;

    [SerializeField]
    private SpinWheelController spinWheel;

    /// <summary>
    /// Update treats the menu as idle only while none of these is active, and Escape closes the
    /// first active one. Index 7 is closed after an ad energy refill and index 9 goes with the spin
    /// wheel, so the order of this array matters.
    /// </summary>
    public GameObject[] panels;

    /// <summary>
    /// HideSpike moves entries 0, 1 and 2, so at least three are needed.
    /// </summary>
    public GameObject[] misc;

    public Image blurBG;

    /// <summary>
    /// Countdown for Update: each time it runs out it is reset to 2 seconds and
    /// BackGroudController.Instance.Spin is called.
    /// </summary>
    float timer = 2f;

    /// <summary>
    /// Set at the top of Start, before the try block, so it is assigned even when a later startup
    /// step throws.
    /// </summary>
    public static MenuController Instance { get; set; }

    /// <summary>
    /// modeContainer x positions for endless modes 0 to 3. SetEndlessModePanel and the two-argument
    /// ToPos index this array by mode, so mode values must stay in 0..3.
    /// </summary>
    private int[] pos = { 0, -1227, -2445, -3655 };

    /// <summary>
    /// Animate reads this at every sprite change, so a new value set through SetImage shows on the
    /// next step.
    /// </summary>
    private int index = 0;

    public Image image_player1;
    public Image image_player2;
    public Image image_player3;

	[SerializeField]
	private LevelSelector levelSelector;

	public AudioSource music;

    public Image backGround;

    [SerializeField]
    private AudioClip eagleAppearSFX;

    private int animationIndex;

    /// <summary>
    /// firstPos is taken on press in Update and compared with lastPos on release to detect a swipe.
    /// </summary>
    private Vector3 firstPos, lastPos;

	/// <summary>
	/// All startup runs in a single try block. If any step throws, the error is logged and the
	/// steps after it are skipped.
	/// </summary>
	void Start () {
		Instance = this;
		// Scaled time is reset to 1 so that WaitForSeconds and Time.deltaTime in the menu
		// coroutines advance even if time was left paused.
		Time.timeScale = 1;
		try{
            // SKIPINTRO has three states. 1 logs a skip, 0 or a missing key logs no skip, and both
            // then write -1, so the choice is logged only once.
            if (PlayerPrefs.GetInt("SKIPINTRO", 0) == 1)
            {
                FBManager.Instance.LogSkipIntro();
                PlayerPrefs.SetInt("SKIPINTRO", -1);
            }
            else if (PlayerPrefs.GetInt("SKIPINTRO", 0) == 0)
            {
                FBManager.Instance.LogNotSkipIntro();
                PlayerPrefs.SetInt("SKIPINTRO", -1);
            }

			levelSelector.InitRequirement();

            GC.Collect();
            
			PlayerPrefs.SetInt ("RetryTime", 0);

			UpdateAllCoinBoard(PlayerPrefs.GetInt("Coin", 0));
            // GetTotalStar counts stars only up to the first unfinished level of each chapter.
            currentStarsBoard.text = "<size=40>Total <size=55>" + GetTotalStar() + "<sprite=3>";

            // The blur overlay starts visible. Blur fades it 0.1 seconds later, and DisableBlurBG
            // turns it off 0.25 seconds after that.
            blurBG.gameObject.SetActive(true);
            Invoke("Blur", 0.1f);

            StartCoroutine(VolumeUp());
            StartCoroutine(Animate());

            ////////////////// endless mode //////////////////
            int mode = PlayerPrefs.GetInt("Mode", 0);
            // currentPage is shared with the mode carousel (Next, Previous, ToPos) and selects
            // which BestEndless key the best score board reads.
            currentPage = PlayerPrefs.GetInt("LastEndlessMode", 0);
            bestScoreEndlessBoard.text = "<size=40>Best <size=55><color=#DE8A00FF>" + PlayerPrefs.GetInt("BestEndless"+ currentPage);

            // Each ModeEndlessN key set to 1 shows that mode and hides its lock; a missing key
            // keeps the lock in place.
            if (PlayerPrefs.GetInt("ModeEndless1", 0) == 1)
            {
                mode1.gameObject.SetActive(true);
                mode1Lock.gameObject.SetActive(false);
            }

            if (PlayerPrefs.GetInt("ModeEndless2", 0) == 1)
            {
                mode2.gameObject.SetActive(true);
                mode2Lock.gameObject.SetActive(false);
            }

            if (PlayerPrefs.GetInt("ModeEndless3", 0) == 1)
            {
                mode3.gameObject.SetActive(true);
                mode3Lock.gameObject.SetActive(false);
            }

            // Each of these flags is reset as its message is shown, so a message appears once each
            // time its flag is set. IsEnoughStar fires on 0 and NotPurchaseChapter3 fires on 1.
            // Both reset to -2, which is also their default, so a missing key shows nothing.
            if (PlayerPrefs.GetInt("GetNewMode", 0) == 1)
            {
                PlayerPrefs.SetInt("GetNewMode", 0);
                MessageDialog.Instance.ShowMessage("You've unlocked EndlessMode\nSwipe Left to play");
            }
            if (PlayerPrefs.GetInt("IsEnoughStar", -2) == 0)
            {
                PlayerPrefs.SetInt("IsEnoughStar", -2);
                MessageDialog.Instance.ShowMessage("You need more star to play the latest chapter");
            }

            if (PlayerPrefs.GetInt("NotPurchaseChapter3", -2) == 1)
            {
                PlayerPrefs.SetInt("NotPurchaseChapter3", -2);
                MessageDialog.Instance.ShowMessage("You have to purchase the new chapter to continue the adventure"); 
            }

            if (PlayerPrefs.GetInt("Finish", 0) == 1)
            {
                PlayerPrefs.SetInt("Finish", 0);
                MessageDialog.Instance.ShowMessage("Wow! You finished the game!\nBut it's not over yet\n<size=70>Hero Parrot 2</size=70>\nis comingggg!!");
            }

            ////////////////// endless mode //////////////////
            RefreshLevel();

            // The saved endless player index is kept in endlessPlayerIndex. PlayerIndex is reset
            // to 0 and the default sprite is shown, matching the settings SwitchMode applies for
            // mode page 0, which is where currentMode starts.
            index = PlayerPrefs.GetInt("EndlessPlayerIndex", 0);
            endlessPlayerIndex = index;
            PlayerPrefs.SetInt("PlayerIndex", 0);
            SetEndlessModePanel();
            SetImage(0);
            index = 0;

            // ShowTitle runs 0.4 seconds later and starts CheckInternetConnection, so login and
            // offers come only after the title.
            Invoke("ShowTitle", 0.4f);

            DateTime now = DateTime.Now;
            // Hours 4 to 11 give morning and 12 to 17 give afternoon. Every other hour, including
            // midnight to 3, gives evening.
            if (now.Hour > 3 && now.Hour < 12)
            {
                rateTitle1.text = rateTitle2.text = "Good Morning Player";
            }
            else if (now.Hour >= 12 && now.Hour < 18)
            {
                rateTitle1.text = rateTitle2.text = "Good Afternoon Player";
            }else
            {
                rateTitle1.text = rateTitle2.text = "Good Evenning Player";
            }

            // GetCurrentPhase scans the level completion keys, and its result is stored on every
            // menu start.
            PlayerPrefs.SetInt("CurrentPhase", GetCurrentPhase());

            CheckDailyReward();
            UpdateBullentineNotifier();

            Support.Instance.ShowBanner();

			// A non-zero MiniGameRewardEnergy is paid once: energy is refilled by that amount, the
			// key is cleared and the amount is shown.
			int rewardEnergy = PlayerPrefs.GetInt("MiniGameRewardEnergy", 0);
			if (rewardEnergy != 0) {
				EnergyManager.Instance.EnergyRefill (rewardEnergy);
				PlayerPrefs.SetInt ("MiniGameRewardEnergy", 0);
				MessageDialog.Instance.ShowMessage ("You got a reward from the last game\n<size=60>" + rewardEnergy + "<sprite=4>");
			}

            // EagleAppear counts menu starts up to 5. From then on each start has a 15 percent
            // chance (a roll above 0.85) to call the eagle after 1 to 3 seconds. CallEagle resets
            // the count to 0, so five more starts pass before the next chance.
            if (PlayerPrefs.GetInt("EagleAppear", 0) >= 5)
            {
                if (UnityEngine.Random.Range(0f, 1f) > 0.85f)
                {
                    Invoke("CallEagle", UnityEngine.Random.RandomRange(1, 3f));
                }
            }
            else
            {
                PlayerPrefs.SetInt("EagleAppear", PlayerPrefs.GetInt("EagleAppear", 0) + 1);
            }
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError(e);
		}
    }

    public void CallEagle()
    {
        SFXPlayer.Instance.PlaySFX(eagleAppearSFX, 1);

        eagle.SetActive(true);
        PlayerPrefs.SetInt("EagleAppear", 0);
        Invoke("DeactiveEagle", 2.5f);
    }

    private void DeactiveEagle()
    {
        eagle.SetActive(false);
    }

    public void LoginFB()
    {
        Support.Instance.LoginFB();
    }

    private void CheckDailyReward()
    {
        // TodayReward is parsed with DateTime.Parse. When the key is missing the default is
        // midnight today, which lies in the past at any later time of day.
        DateTime lastReward = DateTime.Parse(PlayerPrefs.GetString("TodayReward", DateTime.Today.ToString()));

        // The notifier turns on only when lastReward is before now and less than 24 hours ago. For
        // example, a time stored 3 hours ago turns it on, while one stored 30 hours ago does not.
        if (DateTime.Now > lastReward)
        {
            TimeSpan span = DateTime.Now.Subtract(lastReward);
            if (span.TotalHours < 24)
            {
                bullentineNotifier.SetActive(true);
            }else
            {
            }
        }
    }

    public void UpdateBullentineNotifier()
    {
        // CurrentSpinCoin defaults to 1, so a missing key also lights the notifier. This method
        // only turns it on and never off.
        if (PlayerPrefs.GetInt("CurrentSpinCoin", 1) >= 1)
        {
            bullentineNotifier.SetActive(true);
        }
    }
    public void HideBullentineNotifier()
    {
        bullentineNotifier.SetActive(false);
    }

    private void UpdateEndlessBestScore()
    {
        bestScoreEndlessBoard.text = "<size=40>Best <size=55><color=#DE8A00FF>" + PlayerPrefs.GetInt("BestEndless" + currentPage, 0);
    }

    /// <summary>
    /// Finds the first level without a completion key, scanning chapter 1 levels 1 to 16 and then
    /// chapter 2, and maps the last completed position to a phase from 1 to 3.
    /// </summary>
    private int GetCurrentPhase()
    {
        int phase = 1;

        int chap = 1, l = 1;
        for (int j = 1; j <= 2; j++)
        {
            chap = j;
            for (int i = 1; i <= 16; i++)
            {
                l = i;
                if (PlayerPrefs.GetInt("Chapter" + chap + "Level" + l, 0) == 0)
                {
                    // l becomes the last completed level. j = 100 ends the outer loop after the
                    // break, leaving chap on the chapter where the gap was found.
                    l--;
                    j = 100;
                    break;
                }
            }
        }

        // Examples: a first missing key of Chapter1Level8 gives l = 7 and phase 1. Chapter1Level14
        // gives l = 13 and phase 2. Finishing all of chapter 1 gives chap = 2 and phase 3, as does
        // finishing every level of both chapters (chap 2, l 16).
        if(chap == 1 && l <= 10)
        {
            phase = 1;
        }
        else if (chap == 1 && l <= 16)
        {
            phase = 2;
        }
        else
        {
            phase = 3;
        }
        UnityEngine.Debug.Log("phase: " + phase + "  " + chap + "  " + l);
        return phase;
    }

    IEnumerator CheckInternetConnection()
    {
        // After a 0.5 second delay, polls the check for at most 5 seconds of frame time. On
        // timeout IsConnected is read anyway.
        yield return new WaitForSeconds(0.5f);
        float timer = 5f;
        CheckInternet.Instance.CheckInternetAvailablity();
        while (!CheckInternet.Instance.IsDone() && timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        bool isConnected = false;
        isConnected = CheckInternet.Instance.IsConnected();

        int coin = PlayerPrefs.GetInt("Coin", 0);
        // The roll is taken once. With a connection and Rate still 0, a value under 0.3 pushes the
        // rate offer and skips all other offers.
        float chance = UnityEngine.Random.RandomRange(0f, 1f);
        if (isConnected)
        {
            PlayGame.Instance.Login();

            UpdatePopup.Instance.Check();

            if (chance < 0.3f && PlayerPrefs.GetInt("Rate", 0) == 0)//rate
            {
                UnityEngine.Debug.Log("RATE");
                OfferManager.Instance.Active();
                OfferManager.Instance.PushOffer("rate", null, 0);
            }
            else
            {
                ////ENERGY
                if (EnergyManager.Instance.GetEnergy() <= 0)
                {
                    UnityEngine.Debug.Log("ENERGY22222");
                    OfferManager.Instance.Active();
                    OfferManager.Instance.PushOffer("energy", "You want some <sprite=4>?", 5);

                }
                else
                {
                    // After the rate roll, the order is: an energy offer; then a coin offer for 41
                    // to 499 coins; then the rate offer if Rate is still 0. Energy above 0 but
                    // under 5 gets the energy offer only after the wait described below, and the
                    // coin offer has the same wait. offerPushed keeps this to one offer per call.
                    bool offerPushed = false;
                    if (EnergyManager.Instance.GetEnergy() < 5)
                    {
                        // The energy offer waits until more than 30 minutes have passed since
                        // LastTimeClickOfferEnergy. When that key is missing the default is now,
                        // giving 0 minutes, so no energy offer is pushed on this path until the
                        // key has been written.
                        if (DateTime.Now.Subtract(DateTime.Parse(PlayerPrefs.GetString("LastTimeClickOfferEnergy", DateTime.Now.ToString()))).TotalMinutes > 30)
                        {
                            UnityEngine.Debug.Log("ENERGY");
                            OfferManager.Instance.Active();
                            OfferManager.Instance.PushOffer("energy", "You want some <sprite=4>?", 5);
                            offerPushed = true;
                        }
                    }

                    if (!offerPushed && coin < 500 && coin > 40)
                    {
                        // LastTimeClickOfferCoin follows the same 30 minute rule, with the same
                        // now default for a missing key.
                        if (DateTime.Now.Subtract(DateTime.Parse(PlayerPrefs.GetString("LastTimeClickOfferCoin", DateTime.Now.ToString()))).TotalMinutes > 30)
                        {
                            UnityEngine.Debug.Log("COIN");
                            OfferManager.Instance.Active();
                            OfferManager.Instance.PushOffer("coin", "Need some <sprite=2>??", 50);
                            offerPushed = true;
                        }
                    }

                    if (!offerPushed && PlayerPrefs.GetInt("Rate", 0) == 0)//rate
                    {
                        UnityEngine.Debug.Log("RATE2");
                        OfferManager.Instance.Active();
                        OfferManager.Instance.PushOffer("rate", null, 0);
                    }

                }
            }
        }
        else
        {
            MessageDialog.Instance.ShowMessage("NO INTERNET CONNECTION");
        }

    }

    /// <summary>
    /// The title animation and sound start now and the theme music one second later. The connection
    /// check runs alongside them.
    /// </summary>
    private void ShowTitle()
    {
        SFXPlayer.Instance.PlaySFX(titleSFX, 1);
        titleAni.SetTrigger("Active");
        themeMusic.PlayDelayed(1f);

		StartCoroutine (CheckInternetConnection ());
    }

    public void RefreshLevel()
    {
        currentLevel.text = "Continue " + (PlayerPrefs.GetInt("Chapter", 1) + "-" + PlayerPrefs.GetInt("Level", 1));
    }

	/// <summary>
	/// Raises music volume from 0 by 0.005 per frame until it reaches 0.2, which takes about 40
	/// frames whatever the frame time.
	/// </summary>
	IEnumerator VolumeUp(){
		music.volume = 0;
		while (music.volume < 0.2f) {
			music.volume += 0.005f;
			yield return null;
		}
	}
        

    /// <summary>
    /// Sums stars over chapters 1 to 4 and levels 1 to 16. A level counts only if its completion
    /// key is 1, and each of its three GetStar keys (x from 0 to 2) adds one star. The first
    /// unfinished level ends the scan of that chapter, so the total is at most 4 times 16 times 3 =
    /// 192.
    /// </summary>
    public int GetTotalStar()
    {
        int stars = 0;
        for (int i = 1; i <= 4; i++)
        {
            for (int j = 1; j <= 16; j++)
            {
                if (PlayerPrefs.GetInt("Chapter" + i + "Level" + j, 0) == 1)
                {
                    for(int x = 0; x < 3; x++)
                    {
                        if (PlayerPrefs.GetInt("GetStar-" + i + "-" + j + "-" + x, 0) == 1)
                        {
                            stars++;
                        }
                    }
                    continue;
                }
                break;
            }
        }
        return stars;
    }

    void Blur()
    {
        // The last argument makes the fade use unscaled time. The 0.25 second Invoke runs just
        // after the 0.2 second fade ends.
        blurBG.CrossFadeAlpha(0, 0.2f, true);
        Invoke("DisableBlurBG", 0.25f);
    }
    void DisableBlurBG()
    {
        blurBG.gameObject.SetActive(false);
    }

    public void ChangeTo(int mode)
    {
        StartCoroutine(ToPos(mode));
    }

    /// <summary>
    /// Page 1 shows the endless page and any other value shows the story page. Both pages stay
    /// active during the slide, and the page left behind is hidden at the end.
    /// </summary>
    IEnumerator ToPos(int page)
    {
        if (page == 1)
        {
            mainEndless.gameObject.SetActive(true);
        }
        else
        {
            mainStory.gameObject.SetActive(true);
            SetImage(0);
        }

        // Page n sits at x = n times -1062, so page 0 is at 0 and page 1 is at -1062.
        Vector3 to = new Vector3(page * -1062,0);
        float cur = mainContainer.localPosition.x;
        // Each frame covers a quarter of the remaining distance. Once within 5 units, the
        // container is snapped to the exact target.
        while (Mathf.Abs(cur - to.x) > 5)
        {
            mainContainer.localPosition = Vector3.Lerp(mainContainer.localPosition, to, 0.25f);
            cur = mainContainer.localPosition.x;
            yield return null;
        }
        if (page == 0)
        {
            mainEndless.gameObject.SetActive(false);
        }
        else
        {
            mainStory.gameObject.SetActive(false);
        }
        mainContainer.localPosition = to;
    }

    public void UpdateAllCoinBoard(int coin)
	{
		for (int i = 0; i < totalCoinBoards.Length; ++i) {
			totalCoinBoards [i].text = "" + coin;
		}
        // Runs after the loop, so board 1 keeps its coin sprite prefix while the others show the
        // bare number.
        totalCoinBoards[1].text = "<sprite=7>" + coin;
	}

    /// <summary>
    /// True only when more than totalMinute minutes have passed since the parsed time. A time in
    /// the future gives a negative span and false.
    /// </summary>
    bool CheckTime(string time, int totalMinute)
    {
        TimeSpan span = DateTime.Now.Subtract(DateTime.Parse(time));
        if (span.TotalMinutes > totalMinute)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Blocks repeated taps between opening the energy ad and OnRewardEnergy. It is cleared at once
    /// when the rewarded ad is not initialized, so the button works again.
    /// </summary>
    bool clickRewardEnergyAd = false;
    public void OpenRewardEnergyAd()
    {
        if (clickRewardEnergyAd)
            return;
        clickRewardEnergyAd = true;
        if(!Support.Instance.IsRewardedAdInit())
        {
            MessageDialog.Instance.ShowMessage("<size=40>You need some Wifi to continue the adventure");
            clickRewardEnergyAd = false;
            return;
        }
        Support.Instance.ShowRewardedAd("REWARD_ENERGY_PANEL3");
    }

    /// <summary>
    /// Clears the click flag and grants 5 energy through OnRefillAd, which also closes panels[7].
    /// </summary>
    public void OnRewardEnergy()
    {
        clickRewardEnergyAd = false;
        EnergyRefillAd(5);
    }

    /// <summary>
    /// The same guard as clickRewardEnergyAd, for the coin ad. OnRewardCoinAd clears it and adds 20
    /// coins with a message.
    /// </summary>
    bool clickRewardCoinAd = false;
    public void OpenRewardCoinAd()
    {
        if (clickRewardCoinAd)
            return;
        clickRewardCoinAd = true;
        if (!Support.Instance.IsRewardedAdInit())
        {
            MessageDialog.Instance.ShowMessage("<size=40>You need some Wifi to continue the adventure");
            clickRewardCoinAd = false;
            return;
        }
        Support.Instance.ShowRewardedAd("REWARD_COIN_PANEL3");
    }

    public void OnRewardCoinAd()
    {
        clickRewardCoinAd = false;
        AddCoinToAcc(20);
    }

    public void EnergyRefillAd(int value)
    {
        OnRefillAd(value);
    }

    /// <summary>
    /// This overload always shows the reward message. The two-argument overload lets the caller
    /// turn the message off.
    /// </summary>
    public void AddCoinToAcc(int value)
    {
        OnAddCoin(value,true);
    }
    public void AddCoinToAcc(int value, bool showMessage)
    {
        OnAddCoin(value,showMessage);
    }

    public void OnAddCoin(int value,bool showMessage)
    {
        StartCoroutine(AddCoin(value, showMessage));
    }

    private IEnumerator AddCoin(int value,bool showMessage)
    {
        // The full amount is saved to Coin before the animation, so the stored total is right even
        // if the coroutine stops early. The boards count up by max(1, value / 10) per frame. For
        // value 20 that is 2 per frame over 10 frames. For value 25 it is also 2, reaching 26
        // after 13 frames, so the board is set to the exact total at the end. A zero or negative
        // value skips the count but still plays the sound.
        int totalCoin = PlayerPrefs.GetInt("Coin", 0);
        int to = totalCoin + value;
        PlayerPrefs.SetInt("Coin", to);
        while (totalCoin < to)
        {
            totalCoin += Mathf.Max(1, value / 10);
            UpdateAllCoinBoard(totalCoin);
            yield return null;
        }

        SFXPlayer.Instance.PlaySFX(successSFX, 1.0f);

        if (showMessage)
        {
            MessageDialog.Instance.ShowMessage("you got<size=50> " + value + "<sprite=2>");
        }

        totalCoin = to;
        UpdateAllCoinBoard(totalCoin);
    }

    public void OnRefillAd(int value)
    {
        EnergyManager.Instance.EnergyRefill(value);
        // Expects panels[7] to carry an Animator, whose Close trigger dismisses that panel after
        // the refill.
        panels[7].GetComponent<Animator>().SetTrigger("Close");
    }

    public void RemoveAds()
    {
        Support.Instance.Purchase("HeroParrot_NoAds");
    }

    public void OnRemoveAds()
    {
        // An exception from hiding the banner is ignored, so the thank-you message and the Ads = 1
        // flag are still written.
        try {
            Support.Instance.HideBanner();
        }catch
        {
        }
        MessageDialog.Instance.ShowMessage("<size=70>Thank you\n<size=50>Ads are no longer show up");
        PlayerPrefs.SetInt("Ads", 1);
    }

    public void FbClick()
    {
		FBManager.Instance.ShareLink ();
    }

    public void OpenURL(string url)
    {
        Support.Instance.OpenURL(url);
    }
        

	/// <summary>
	/// Shared by LoadMiniGame, LoadEndless and LoadLevel. Any failed check resets it. Once
	/// Loading.Instance.Load has been called it stays set, so further play presses on this menu are
	/// ignored.
	/// </summary>
	bool isStarting = false;
	public void LoadMiniGame(string miniGameName){
		if (isStarting) {
			return;
		}
		isStarting = true;
        FBManager.Instance.LogPressPlayMiniGame(miniGameName);
		Loading.Instance.Load ("MiniGame_" + miniGameName);
	}

    public void ActiveLevelInfo(string miniGameName)
    {
        levelInfo.Active(miniGameName);
    }

	public void StartGame(){
        currentPage = PlayerPrefs.GetInt("LastEndlessMode", 0);
        // Opens the level info with chapter 0 and the last endless mode as its level argument
        // instead of loading a scene.
        ActiveLevelInfo(0, currentPage);
	}

	public void LoadEndless(){
		if (isStarting) {
			return;
		}
		isStarting = true;
		// Endless play needs mode 1 unlocked and one energy, and each failure releases isStarting.
		// Mode is then set to the last chosen endless mode before the Game scene loads.
		if (PlayerPrefs.GetInt ("ModeEndless1", 0) == 0) {
			isStarting = false;
			return;
		}
		if (!EnergyManager.Instance.DecreaseEnergy (1)) {
			isStarting = false;
			return;
		}
        FBManager.Instance.LogPressPlayEndless();
        currentPage = PlayerPrefs.GetInt("LastEndlessMode", 0);
        SelectMode(currentPage);
		Loading.Instance.Load ("Game");
	}

    public void Continue()
    {
        // Passes Level - 1 because StartStoryMode adds 1 back. For example, saved chapter 2 level
        // 5 becomes "2-4", which opens level info for chapter 2, level 5.
        StartStoryMode(PlayerPrefs.GetInt("Chapter", 1) + "-" + (PlayerPrefs.GetInt("Level", 1) - 1));
    }

    public void ActiveLevelInfo(int chapter, int level)
    {
        levelInfo.Active(chapter, level);
    }

	/// <summary>
	/// Expects "c-l" text: a one-digit chapter at index 0 and a zero-based level of one or two
	/// digits from index 2. "1-4" gives chapter 1, level 5, and "3-12" (length 4) gives chapter 3,
	/// level 13. Non-digit characters make int.Parse throw.
	/// </summary>
	public void StartStoryMode(string level){
        int chap = int.Parse(level[0] + string.Empty);
        int l = int.Parse(level[2] + string.Empty) + 1;
        if(level.Length == 4)
        {
            l = int.Parse(level[2] + string.Empty + level[3]) + 1;
        }

        ActiveLevelInfo(chap, l);
	}

	public void LoadLevel(int chapter, int l){
		if (isStarting) {
			return;
		}
		isStarting = true;
		// Costs one energy. On success, the chapter and level are saved, DidPlayed is set and Mode
		// is set to -1, the story value, before the Game scene loads.
		if (!EnergyManager.Instance.DecreaseEnergy (1)) {
			
			isStarting = false;
			return;
		}
		FBManager.Instance.LogPressPlayStory (true);
		SFXPlayer.Instance.PlaySFX (startSFX, 0.9f);
		PlayerPrefs.SetInt("Chapter", chapter);
		PlayerPrefs.SetInt("Level",l);
        PlayerPrefs.SetInt("DidPlayed",1);
        SelectMode(-1);
		Loading.Instance.Load ("Game");
	}
    
    IEnumerator HideSpike()
    {
        // For one second, each frame moves misc[0] down 15 units and moves misc[1] and misc[2] 5
        // units apart sideways. The step is per frame, so the distance covered depends on frame
        // rate.
        float timer = 1;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            misc[0].transform.localPosition += new Vector3(0, -15, 0);
            misc[1].transform.localPosition += new Vector3(-5, 0, 0);
            misc[2].transform.localPosition += new Vector3(5, 0, 0);

            yield return null;
        }
    }


    public void Quit()
    {
        // Ends the app by killing the current process.
        Process.GetCurrentProcess().Kill();
    }

    public void QuitClick()
    {
        quitUI.SetActive(true);
    }

    /// <summary>
    /// Loops forever: two flaps alternate playerSprites and playerSprites2 at 0.2 second intervals,
    /// then a 1 second rest on playerSprites, for 1.8 seconds per cycle. Both arrays need an entry
    /// for every index that is used.
    /// </summary>
    IEnumerator Animate()
    {
        while (true)
        {
            Set(playerSprites[index]);
            yield return new WaitForSeconds(0.2f);
            Set(playerSprites2[index]);
            yield return new WaitForSeconds(0.2f);
            Set(playerSprites[index]);
            yield return new WaitForSeconds(0.2f);
            Set(playerSprites2[index]);
            yield return new WaitForSeconds(0.2f);

            Set(playerSprites[index]);
            yield return new WaitForSeconds(1f);
        }
    }

    public Sprite[] playerSprites;
    public Sprite[] playerSprites2;

    void Update()
    {
		if (timer > 0)
		{
			timer -= Time.deltaTime;
		}
		else
        {
			timer = 2f;
			BackGroudController.Instance.Spin();
		}


        // Swipes are read only while no panel in panels is active.
        bool isAnyPanelActive = false;

        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i].activeSelf == true)
            {
                isAnyPanelActive = true;
                break;
            }
        }
        if (!isAnyPanelActive)//all not active
        {
            // A press opens a 1 second window. When touchTimer runs out, canTouch is cleared and a
            // slow drag is ignored.
            if (touchTimer > 0)
            {
                touchTimer -= Time.deltaTime;
            }else
            {
                canTouch = false;
            }
            if (Input.GetButtonDown("Fire1"))
            {
                // Until MenuTutorial is set, presses return early and no swipe can start. Escape
                // below is blocked the same way.
                if (PlayerPrefs.GetInt("MenuTutorial", 0) == 0)
                {
                    return;
                }
                firstPos = Input.mousePosition;
                canTouch = true;
                touchTimer = 1f;
            }
            else if (Input.GetButtonUp("Fire1"))
            {
                // Swipes that start at y 160 or lower are ignored. A horizontal move of more than
                // 70 pixels switches mode. Pressing at x 500 and releasing at 400 gives dif 100, a
                // left drag that goes to the next mode. Releasing at 600 gives -100 and the
                // previous mode.
                if (firstPos.y > 160)
                {
                    if (canTouch)
                    {
                        lastPos = Input.mousePosition;
                        var dif = firstPos.x - lastPos.x;
                        if (Mathf.Abs(dif) > 70f)
                        {
                            if (dif > 0f)
                            {
                                ChangeToMode(1);
                            }
                            else
                            {
                                ChangeToMode(-1);
                            }
                            canTouch = false;
                        }
                    }
                }
            }
        }

        // Escape fires the Close trigger on the first active panel in array order only. An active
        // panel without an Animator still uses up the key. With no panel open, the quit dialog is
        // shown.
        if (Input.GetKeyDown("escape"))
        {
            if (PlayerPrefs.GetInt("MenuTutorial", 0) == 0)
            {
                return;
            }
            for (int i = 0; i < panels.Length; i++)
            {
                if (panels[i].activeSelf == true)
                {
                    Animator animator = panels[i].GetComponent<Animator>();
                    if (animator != null)
                    {
                        // Panel 9 goes with the spin wheel. While the wheel IsActive, Escape does
                        // nothing; otherwise the wheel is deactivated before the panel closes.
                        if (i == 9)
                        {
                            if (spinWheel.IsActive()){
                                return;
                            }
                            spinWheel.DeactiveWheel();
                        }
                        animator.SetTrigger("Close");
                        

                    }
                    return;
                }
            }
            QuitClick();
        }
    }

    /// <summary>
    /// Stores index for Animate and shows its first-frame sprite on all three player images at
    /// once.
    /// </summary>
    public void SetImage(int index)
    {
        this.index = index;
        image_player1.sprite =
        image_player2.sprite =
        image_player3.sprite = playerSprites[index];
    }
    private void Set(Sprite sprite)
    {
        image_player1.sprite =
        image_player2.sprite =
        image_player3.sprite = sprite;
    }

    public void OpenUpdate()
    {
        UpdatePopup.Instance.OnClickUpdate();
    }

    public void RemindLater()
    {
        UpdatePopup.Instance.OnClickLater();
    }

    DateTime openRateTime;
    public void OpenRate()
    {
        OpenURL(Support.Instance.link_ANDROID);
        // Records when the store link was opened. OnApplicationPause measures the time away from
        // this moment when the app resumes.
        openRateTime = DateTime.Now;
       
    }

    /// <summary>
    /// When the game resumes while a rate panel is showing after OpenRate, the time away decides the
    /// reward. Under 6 seconds since OpenRate only shows a message. A longer absence grants 50 coins
    /// and 3 energy and sets Rate to 1, which stops further rate offers.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        // openRateTime keeps its default value until OpenRate has run, so resuming without having
        // opened the link grants nothing.
        if ((rateUI.activeSelf || rateUI2.activeSelf) && openRateTime != default(DateTime))
        {
            if (pause == true)//pause when gone to another resource
            {
            }
            else
            {
                if (DateTime.Now.Subtract(openRateTime).TotalSeconds < 6)
                {
                    MessageDialog.Instance.ShowMessage("Hmm, did you really do it??\n\nreward: <size=100>50<sprite=2></size> <size=70>+ <size=100>3<sprite=4></size>");
                    FBManager.Instance.LogRated(false);
                }
                else
                {
                    AddCoinToAcc(50);
                    EnergyManager.Instance.IncreaseEnergy(3, true);
                    PlayerPrefs.SetInt("Rate", 1);
                    FBManager.Instance.LogRated(true);
                    
                    // Closing rateUI also calls CloseRate, which opens the quit dialog. Closing
                    // rateUI2 does not.
                    if (rateUI.activeSelf)
                    {
                        rateUI.GetComponent<Animator>().SetTrigger("Close");
                        CloseRate();
                        OfferManager.Instance.Hide();

                    }
                    else
                    {
                        rateUI2.GetComponent<Animator>().SetTrigger("Close");
                        OfferManager.Instance.Hide();
                    }
                }
            }
        }
    }

    public void CloseRate()
    {
        quitUI.SetActive(true);
        UnityEngine.Debug.Log("QUIT");
    }

    public void ShowLeaderBoard()
    {
        Support.Instance.ShowLeaderBoard();
    }

	/// <summary>
	/// touchTimer counts down from 1 second after a press in Update, and canTouch stays true only
	/// within that window.
	/// </summary>
	float touchTimer = 0f;
	bool canTouch = false;

    /// <summary>
    /// Fades the endless lock panel in. Its children 0, 1 and 2 must be an Image, a TextMeshProUGUI
    /// and an Image. Alpha is set to 0 at once, then after one frame fades to 1 over 0.3 seconds of
    /// unscaled time.
    /// </summary>
    IEnumerator ShowMessage()
    {
        endlessLockPanel.gameObject.SetActive(true);
        Image panel = endlessLockPanel.GetChild(0).GetComponent<Image>();
        TextMeshProUGUI message = endlessLockPanel.GetChild(1).GetComponent<TextMeshProUGUI>();
        Image lockImg = endlessLockPanel.GetChild(2).GetComponent<Image>();
        panel.CrossFadeAlpha(0, 0, true);
        message.CrossFadeAlpha(0, 0, true);
        lockImg.CrossFadeAlpha(0, 0, true);
        yield return null;
        panel.CrossFadeAlpha(1, 0.3f, true);
        message.CrossFadeAlpha(1, 0.3f, true);
        lockImg.CrossFadeAlpha(1, 0.3f, true);
    }

    IEnumerator HideMessage()
    {
        // Does nothing if the lock panel is already hidden. Otherwise the same three children fade
        // out over 0.1 seconds and the panel is deactivated after the wait.
        if (!endlessLockPanel.gameObject.activeSelf)
            yield break;
        Image panel = endlessLockPanel.GetChild(0).GetComponent<Image>();
        TextMeshProUGUI message = endlessLockPanel.GetChild(1).GetComponent<TextMeshProUGUI>();
        Image lockImg = endlessLockPanel.GetChild(2).GetComponent<Image>();


        panel.CrossFadeAlpha(0, 0.1f, true);
        message.CrossFadeAlpha(0, 0.1f, true);
        lockImg.CrossFadeAlpha(0, 0.1f, true);

        yield return new WaitForSeconds(0.1f);

        endlessLockPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Blends the image's RGB toward newColor by step each frame for 0.35 seconds, keeping the
    /// starting alpha, then sets newColor exactly, alpha included. With step 0.1, about 90 percent
    /// of the gap is closed after 22 frames.
    /// </summary>
    IEnumerator CrossColor(Image image, Color newColor, float step)
    {
        // An earlier run leaves its loop whenever it reads isChanging as false. This run clears
        // the flag, waits a frame, then sets it again for its own loop.
        isChanging = false;
        yield return null;
        Color c = image.color;
        Vector3 from = new Vector3(c.r, c.g, c.b);
        Vector3 to = new Vector3(newColor.r, newColor.g, newColor.b);
        float timer = 0.35f;
        isChanging = true;
        
        while (timer > 0)
        {
            if (!isChanging)
                break;
            timer -= Time.deltaTime;
            from = Vector3.Lerp(from, to, step);
            c.r = from.x;
            c.g = from.y;
            c.b = from.z;
            image.color = c;
            yield return null;
        }
        image.color = newColor;
    }

    bool isChanging = false;
    /// <summary>
    /// minPage and maxPage bound currentMode in SwitchMode. currentPage is separate: it is the
    /// endless mode shown in modeContainer.
    /// </summary>
    int minPage = 0;
    int maxPage = 3;
    int currentPage;
    IEnumerator SwitchMode(int dir)
    {
        canSwipe = false;
        SFXPlayer.Instance.PlaySFX(swipeSFX, 0.7f);

        Vector3 offerTo = new Vector3(-336f, 482f);
        // This local hides the field and keeps the mode being left. The field is updated below,
        // and every later use of currentMode in this method refers to the old page.
        int currentMode = this.currentMode;
        if (currentMode == 1)
        {
            StartCoroutine(HideMessage());
        }
        
        // Wraps around: dir -1 from mode 0 gives 3, and dir 1 from mode 3 gives 0.
        int toMode = currentMode + dir;
        bool check = false;
        if (toMode < minPage)
        {
            toMode = maxPage;
        }
        else if (toMode > maxPage)
        {
            toMode = minPage;
        }
        _transformMode[toMode].gameObject.SetActive(true);

        // Mode 1 with ModeEndless1 at 0 shows the lock message and leaves the background and
        // sprite as they are. Unlocked modes 1 and 2 tint the background and show the saved
        // endless player. Modes 2 and 3 also raise the offer button's target y to 660, and mode 0
        // restores white and the default player.
        if (toMode == 1 && PlayerPrefs.GetInt("ModeEndless1", 0) == 0)
        {
            StartCoroutine(ShowMessage());
        }
        else if (toMode == 1)
        {
            StartCoroutine(CrossColor(backGround, new Color(221 / 255f, 224 / 255f, 1, 1), 0.1f));
            endlessPlayerIndex = PlayerPrefs.GetInt("EndlessPlayerIndex", 0);
            SetImage(endlessPlayerIndex);
            PlayerPrefs.SetInt("PlayerIndex", endlessPlayerIndex);
        }
        else if (toMode == 3)
        {
            check = true;
            offerTo.y = 660;
        }
        else if (toMode == 2)
        {
            check = true;
            offerTo.y = 660;
            StartCoroutine(CrossColor(backGround, new Color(150 / 255f, 224 / 255f, 1, 1), 0.1f));
            endlessPlayerIndex = PlayerPrefs.GetInt("EndlessPlayerIndex", 0);
            SetImage(endlessPlayerIndex);
            PlayerPrefs.SetInt("PlayerIndex", endlessPlayerIndex);
        }
        else if (toMode == 0)
        {
            StartCoroutine(CrossColor(backGround, new Color(1, 1, 1, 1), 0.1f));
            PlayerPrefs.SetInt("PlayerIndex", 0);
            index = 0;
            SetImage(0);
        }

        if (dir == 1 || dir == -1)
        {
            int current = currentMode + dir;
            if (current < minPage)
            {
                current = maxPage;
            }
            else if (current > maxPage)
            {
                current = minPage;
            }

            // The target page is placed one page width away on the side it enters from: x = 1062
            // for dir 1 and -1062 for dir -1. It slides in as the old page slides out.
            if (_transformMode[current].localPosition.x != 1062 * dir)
            {
                _transformMode[current].localPosition = new Vector3(1062 * dir, 0);
            }
            this.currentMode = current;
        }

         
        // The loop tracks the old page as it moves from its x toward x minus dir times 1062.
        Vector3 from = new Vector3(_transformMode[currentMode].localPosition.x, 0);
        Vector3 to = from;
        to.x += -dir * 1062;

        int length = _transformMode.Length;
        float speed = 90;

        Image dotImg = dot.GetComponent<Image>();
        dotImg.CrossFadeAlpha(0, 0.5f, true);

        // Every page moves by -dir times speed each frame. speed runs 90, 85 and so on down to a
        // floor of 60. Going from 0 toward -1062, the first seven frames cover 525 units, and the
        // loop stops after frame 15 at -1005, 57 units short.
        while (Vector3.Distance(from, to) > 60)
        {
            for (int i = 0; i < length; ++i)
            {
                _transformMode[i].localPosition += new Vector3(-dir * speed, 0);
            }

            speed -= 5;
            speed = Mathf.Max(60, speed);
            from = _transformMode[currentMode].localPosition;

            offerBtn.localPosition = Vector3.Lerp(offerBtn.localPosition, offerTo, 0.3f);

            yield return null;
        }

        for (int i = 0; i < length; ++i)
        {
            // Snaps each page to the nearest multiple of 1062, closing the gap left by the loop;
            // -1005 becomes -1062.
            int moveTo = Mathf.RoundToInt(_transformMode[i].localPosition.x / 1062) * 1062;
            _transformMode[i].localPosition = new Vector3(moveTo, 0);
        }

        dotImg.CrossFadeAlpha(1, 0.5f, true);
        // The page dot sits at x = -45 + 30 times the mode: -45, -15, 15 and 45 for modes 0 to 3.
        dot.localPosition = new Vector3(-45 + this.currentMode * 30, 0);
        // The index comes from the local, so the page just left is hidden.
        _transformMode[currentMode].gameObject.SetActive(false);

        // canSwipe is released only here, so swipes made during the slide are dropped.
        canSwipe = true;
    }

    public void ChangeToMode(int dir)
    {
        
        if (!canSwipe)
        {
            return;
        }
        canSwipe = false;
        StartCoroutine(SwitchMode(dir));
        
    }

    /// <summary>
    /// The pointer-up half of a button drag started by SwipeDown. A move of more than 50 pixels to
    /// the right goes to the previous mode and one to the left goes to the next mode. A shorter
    /// move re-enables swiping without switching.
    /// </summary>
    public void SwipeUp()
    {
        
        if (!canSwipe)
        {
            return;
        }
        canSwipe = false;
        touchEnd = Input.mousePosition;
        var dif = touchEnd.x - touchBegin.x;
        if (Mathf.Abs(dif) > 50f)
        {
            if (dif > 0f)
            {
                StartCoroutine(SwitchMode(-1));
            }
            else
            {
                StartCoroutine(SwitchMode(1));
            }
        }
        else
        {
            canSwipe = true;
        }
    }

    public void SwipeDown()
    {
        touchBegin = Input.mousePosition;
    }

    private Vector3 touchBegin, touchEnd;

    [SerializeField]
    private Transform[] _transformMode;

    bool canSwipe = true;
    int currentMode = 0;

    int endlessPlayerIndex;

    /// <summary>
    /// Mode is -1 for story play and 0 to 3 for an endless mode.
    /// </summary>
    public void SelectMode(int index)
    {
        PlayerPrefs.SetInt("Mode",index);
    }

    private void SetEndlessModePanel()
    {
        // Places the carousel at the saved LastEndlessMode without animation. The value must be 0
        // to 3 to index pos.
        modeContainer.localPosition = new Vector3(pos[PlayerPrefs.GetInt("LastEndlessMode", 0)], 0, 0);
    }

    private IEnumerator ToPos(int mode, Vector3 pos)
    {
        
        // Moves 40 percent of the remaining distance per frame and snaps once within 5 units.
        while (Mathf.Abs(modeContainer.localPosition.x - pos.x) > 5)
        {
            modeContainer.localPosition = Vector3.Lerp(modeContainer.localPosition, pos, 0.4f);
            yield return null;
        }
        // Position 3 is recorded as mode 2, so the saved mode, currentPage and best score all use
        // mode 2 there. LastEndlessMode is saved only when ModeEndless(mode + 1) is 1, while
        // currentPage always follows the move.
        if(mode == 3)
        {
            mode = 2;
        }
        if (PlayerPrefs.GetInt("ModeEndless" + (mode + 1), 0) == 1)
        {
            PlayerPrefs.SetInt("LastEndlessMode", mode);
        }
        currentPage = mode;
        modeContainer.localPosition = pos;
        canChange = true;
        UpdateEndlessBestScore();
    }

    /// <summary>
    /// Cleared by Next, Previous and ModePointerDown and set again only when the two-argument ToPos
    /// finishes, so one carousel move runs at a time.
    /// </summary>
    bool canChange = true;

	/// <summary>
	/// Steps up from currentPage without wrapping. At 3 it stays at 3 and slides to pos[3] again.
	/// </summary>
	public void Next()
	{
		if (!canChange)
            return;
        canChange = false;
		var mousePos = Input.mousePosition.x;
		int mode = currentPage;
		if (mode < 3)
			mode++;
		int index = 0;
		StartCoroutine(ToPos(mode,new Vector3(pos[mode],0)));
    }

	public void Previous()
	{
        if (!canChange)
            return;
        canChange = false;
		var mousePos = Input.mousePosition.x;
		int mode = currentPage;
		if (mode > 0)
			mode--;
		int index = 0;
		StartCoroutine(ToPos(mode,new Vector3(pos[mode],0)));
	}


    /// <summary>
    /// The x where the carousel drag began. ModePointerUp compares it with the release x.
    /// </summary>
    float first;
    public void ModePointerDown()
    {
        if (!canChange)
            return;
        canChange = false;
        first = Input.mousePosition.x;
    }

    public void ModePointerUp()
    {
        // Runs whether or not ModePointerDown accepted the press. A drag to the left moves to the
        // next mode and a drag to the right to the previous one, clamped to 0..3. With no
        // horizontal change, it slides back to the current page.
        var mousePos = Input.mousePosition.x;
        int mode = currentPage;
        if (first > mousePos)//Next
        {
            if (mode < 3)
                mode++;
        }
        else if (first < mousePos)//Previous
        {
            if (mode > 0)
                mode--;
        }
        int index = 0;
        StartCoroutine(ToPos(mode, new Vector3(pos[mode], 0)));
    }
}
