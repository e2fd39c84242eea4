/*
 * Runs one play session of the game scene. Start reads saved progress and the mode from
 * PlayerPrefs and sets up the HUD. The first Fire1 press in Update calls ActiveGame, which starts
 * the player, the camera and the mode's effects. GameOver ends the round and, after a delay,
 * ActiveResultUI shows the result screen. Other objects report progress through the static
 * Instance (SetStar, UpdateCoin, UpdateScore, SaveBird, and the camera and light effects). Coins,
 * stars per level, unlocked levels, retry counts and one-time reward flags all live in
 * PlayerPrefs. The Home, retry and next buttons fade to black and then load the Intro, Menu or
 * Game scene asynchronously.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.Rendering;

/// <summary>
/// One instance per game scene. Start stores it in Instance, so other objects must not call through
/// Instance before this Start has run.
/// </summary>
public class GameController : MonoBehaviour
{

    /// <summary>
    /// ActiveDarkMode drives light1 to light3: light1 and light2 brighten and light3 fades out.
    /// IncreaseLight and DecreaseLight also change light1's range.
    /// </summary>
    [SerializeField] private Light light1;
    [SerializeField] private Light light2;
    [SerializeField] private Light light3;
    [SerializeField] private Light light4;
    /// <summary>
    /// ActiveCage lowers this to local y 4.03 when endless mode 2 starts.
    /// </summary>
    [SerializeField] private Transform upperSpike;
    [SerializeField] private Transform cage;
    [SerializeField] private GameObject horizontalWall;
    [SerializeField] private GameObject verticalWall;
    /// <summary>
    /// These are alternative result panels, and Start enables exactly one of them according to
    /// mode.
    /// </summary>
    [SerializeField] private GameObject resultStory;
    [SerializeField] private GameObject resultEndless;
    [SerializeField] private GameObject resultWinUI;
    [SerializeField] private GameObject resultLoseUI;
    [SerializeField] private GameObject unlockBird;
    [SerializeField] private GameObject tutorialUI;
    [SerializeField] private GameObject abovePanelUI;

    /// <summary>
    /// Hidden when the story result appears and shown again after a paid continue.
    /// </summary>
    [SerializeField] private GameObject starUIHolder;
    public Canvas mainCanvas;
    public Canvas scoreCanvas;

    [SerializeField] private GameObject fireWorkPS;

    /// <summary>
    /// retryBtnAd appears on a loss only when energy is 0 or less. rewardBtnAd and rewardBonusBtnAd
    /// are mutually exclusive and are offered on a win only until the level's reward key is saved.
    /// </summary>
    [SerializeField] private GameObject retryBtnAd;
    [SerializeField] private GameObject rewardBtnAd;
    [SerializeField] private GameObject rewardBonusBtnAd;

    [SerializeField] private GameObject continueTutorial;

    [SerializeField] private GameObject rewardCoin;

    public Transform resultUI;
    public Transform gameUI;
    public Transform titleUI;

    public Transform spike;

    public Transform pauseUI;

    /// <summary>
    /// StarPopUp indexes stars, blowPS and starPopUpSFX together with i from 0 to 2, so each array
    /// needs at least as many entries as stars shown.
    /// </summary>
    [SerializeField] GameObject[] stars;
    ////////////////////// TEXT ///////////////////////////
    public TextMeshProUGUI text_score;
    public TextMeshProUGUI text_coin;
    public TextMeshProUGUI text_addAmount;
    public TextMeshProUGUI text_instruction1;
    public TextMeshProUGUI text_instruction2;
    public TextMeshProUGUI text_scoreResult;
    public TextMeshProUGUI text_hiScoreResult;
    public TextMeshProUGUI text_totalCoinResult;
    public TextMeshProUGUI text_earnedCoinResult;
    public TextMeshProUGUI text_gameOverResult;
    public TextMeshProUGUI text_levelResult;
    public TextMeshProUGUI text_levelGame;
    public TextMeshProUGUI replayBtnText;
    public TextMeshProUGUI bonusEnergyText;
    public TextMeshProUGUI bonusGemText;

    /// <summary>
    /// ZoomOut scales these bursts, and fireWorkPS, to 2, and ZoomIn and ToDefaultCam set them back
    /// to 1, so the effects keep their apparent size while the camera is zoomed out.
    /// </summary>
    [SerializeField]
    private ParticleSystem[] blowPS;

    //////////////// SOUND /////////////////
    public AudioSource bgMusic;
    public AudioSource rainSFX;
    public AudioClip addCoinSFX;
    public AudioClip unlockSFX;
    public AudioClip collectStarSFX;
    public AudioClip reloadSFX;
    public AudioClip gotAllStarChimeSFX;
    public AudioClip explodeSFX;
    public AudioClip explodeSFX2;
    public AudioClip addGemSFX2;
    [SerializeField] private AudioClip[] starPopUpSFX;
    /// <summary>
    /// Picked at random. The int overload of Random.RandomRange excludes the upper bound, so any
    /// index from 0 to Length - 1 can come up.
    /// </summary>
    [SerializeField] private AudioClip[] thunderSFX;
    /// <summary>
    /// Story mode plays music[chapter - 1]. Endless modes 0 and 2 pick index 0 or 1, and mode 1
    /// uses index 2, so the array needs at least as many clips as chapters.
    /// </summary>
    [SerializeField] private AudioClip[] music;

    [SerializeField] private UnityEngine.UI.Image birdUnlockedImage;
    /// <summary>
    /// Indexed by unlockBirdIndex, which SetBird stores and ActiveResultUI reads when a bird is
    /// saved.
    /// </summary>
    [SerializeField] private UnityEngine.Sprite[] birdSprites;

    public SpriteRenderer backGroundSR;

    /// <summary>
    /// Slots for stars collected during play. ShowStar fills them in collection order through
    /// starUIIndex, not by the star's own index.
    /// </summary>
    [SerializeField]
    private Transform[] starsUI;

    [SerializeField] private EnergyManager energyManager;

    /// <summary>
    /// Only UpdateScore increments this, and only in endless modes. In story mode the score text
    /// shows the retry count instead.
    /// </summary>
    [HideInInspector]
    public int score;
    [HideInInspector]
    public int earnedCoin;
    /// <summary>
    /// earnedCoin is the amount gained during this session and drives the count-up on the result
    /// screen. totalCoin mirrors the saved Coin value and is written back by UpdateCoin.
    /// </summary>
    [HideInInspector]
    public int totalCoin;
    /// <summary>
    /// -1 means story mode. 0, 1 and 2 are endless variants: 1 adds the storm of ActiveDarkMode and
    /// 2 closes the cage. The value comes from the Mode key in Start.
    /// </summary>
    [HideInInspector]
    public int mode;

    /// <summary>
    /// Assigned in Start and read by other scene objects to report stars, coins and score.
    /// </summary>
    public static GameController Instance { get; set; }
    public GameObject tripleButton;
    public GameObject instruction;

    public GameObject rain;
    public GameObject key;

    /// <summary>
    /// Full-screen fade image. FadeOutBlack and FadeInBlack also fade each direct child, so every
    /// child needs an Image component.
    /// </summary>
    [SerializeField] private Image black;
    [SerializeField] private Image black2;
    /// <summary>
    /// Flash overlay used by ActiveWhite, DeactiveWhite and the cage explosion.
    /// </summary>
    [SerializeField] private Image white;

    /// <summary>
    /// Its active state also gates the rating reward in OnApplicationPause.
    /// </summary>
    public GameObject ratePanel;

    public GameObject watchAdPanel;

    private RectTransform mainCanvasRect;

    private bool hasKey;
    private int bestEndless;
    private bool isWon;
    private bool saveBird;
    private int cageHP = 10;
    private int chapter = 1;
    private int level = 1;
    /// <summary>
    /// Next free slot in starsUI. It advances once per SetStar call.
    /// </summary>
    private int starUIIndex;
    private int unlockBirdIndex;
    private bool isResurected;
    /// <summary>
    /// Set when the pause or tutorial overlay is shown. UnpauseClick does nothing unless it is set,
    /// so an unpause can only follow one of those.
    /// </summary>
    private bool canPause;
    /// <summary>
    /// Debounce for Home, Retry, RetryAd and NextLevel. Once set, later presses are ignored until a
    /// failed energy or ad check clears it, ContinueClick runs, or SetCanClickRetryAndHomeButton
    /// resets it.
    /// </summary>
    private bool click;
    /// <summary>
    /// When the store page was opened. The default value means it was not opened this session, and
    /// OnApplicationPause checks for that.
    /// </summary>
    private DateTime openRateTime;
    /// <summary>
    /// Which of the level's three stars were collected in this round, by star index.
    /// </summary>
    private bool[] starBool = new bool[3];
    /// <summary>
    /// Blocks GetRewardClick after one request. Home, Retry and NextLevel also set it once they
    /// start leaving the scene.
    /// </summary>
    private bool getReward;
    private float currentVolume = 1f;
    /// <summary>
    /// Coins granted by OnReward. The value 25 is logged as the completion reward and any other
    /// value as the bonus.
    /// </summary>
    private int rewardValue = 25;
    /// <summary>
    /// True while AddAmount is showing a "+n" popup. UpdateCoin then refreshes the popup instead of
    /// starting another one.
    /// </summary>
    private bool isAdding;
    private int lastAmount;

    /// <summary>
    /// LevelUp sets these when a chapter or feature boundary is crossed. Home and Retry then save
    /// the matching Intro key and load the Intro scene instead of Menu or Game.
    /// </summary>
    private bool introChapter2;
    private bool introEnemy;
    private bool introChapter3;
    private bool introChapter4;
    private bool introLaserGun;

    /// <summary>
    /// Result of the star-requirement check in LevelUp. When it is false after chapter 3's end,
    /// Retry returns to Menu.
    /// </summary>
    private bool isEnoughStar;
    private bool introEnding;

    private void Start()
    {
        // Many animations below step by fixed amounts per frame, so their duration depends on
        // frame rate. The timings quoted in these comments assume this 60 fps target.
        Application.targetFrameRate = 60;

        // The previous scene may have been left paused at time scale 0, so the time scale is reset
        // here.
        Time.timeScale = 1;
        Instance = this;

        try
        {
            // FIRST_INIT marks the first launch. On later launches the black overlay starts
            // visible and fades out over one second (FadeBlack, then DeactiveBlack).
            if (PlayerPrefs.GetInt("FIRST_INIT", 0) == 0)
            {
                PlayerPrefs.SetInt("FIRST_INIT", 1);
            }
            else
            {
                black.gameObject.active = true;
                Invoke("FadeBlack", 0.1f);
            }

            // An Ads value of 0 means ads are on: show the banner and preload the interstitial
            // that RetryClick and NextLevel may show.
            if (PlayerPrefs.GetInt("Ads", 0) == 0)
            {
                Support.Instance.ShowBanner();
                AdsManager.Instance.LoadInterstitialAd();
            }

            totalCoin = PlayerPrefs.GetInt("Coin", 0);
            // The default of -1 makes a fresh install start in story mode.
            mode = PlayerPrefs.GetInt("Mode", -1);

            chapter = PlayerPrefs.GetInt("Chapter", 1);
            level = PlayerPrefs.GetInt("Level", 1);

            if (mode == -1)
            {
                resultEndless.active = false;
                resultStory.active = true;
                text_levelGame.text = "<size=40>chapter " + chapter + " <size=60>level " + level;
                // In story mode the score text shows how many times this level has been failed. It
                // reads the same key that GameOver increments.
                text_score.text = PlayerPrefs.GetInt("RetryTime_Chapter"+chapter + "_Level" + level,0) + string.Empty;

                // Chapter 2 hides the top panel and dims the score to alpha 30/255 for its dark
                // look, as endless mode 1 does below.
                if (chapter == 2)
                {
                    abovePanelUI.active = false;
                    text_score.color = new Color(1,1,1, 30f/255f);
                }
                else if (chapter == 4 && level >= 14)
                {
                    SetOutSide();
                }

                if (chapter == 4)
                {
                    horizontalWall.active = true;
                }

            }
            else
            {
                if (mode == 1)
                {
                    abovePanelUI.active = false;
                    text_score.color = new Color(1, 1, 1, 30f / 255f);
                }
                // The best score is kept per endless mode, under BestEndless followed by the mode
                // number.
                bestEndless = PlayerPrefs.GetInt("BestEndless" + mode, 0);
                text_levelGame.text = "<size=45>Best: <size=80>" + bestEndless;
                text_score.text = "0";
                verticalWall.active = true;

                resultEndless.active = true;
                resultStory.active = false;
            }
            // Cached for ConvertToUIPosition.
            mainCanvasRect = mainCanvas.GetComponent<RectTransform>();

        }catch
        {
            // Any exception during setup is logged and the Game scene is reloaded.
            Debug.Log("ERROR GAME CONTROLLER");
            Application.LoadLevel("Game");
        }
    }

    /// <summary>
    /// Fades the overlay and each direct child to transparent over time seconds. The third argument
    /// ignores the time scale, so the fade also runs while paused.
    /// </summary>
    private void FadeOutBlack(float time)
    {
        black.CrossFadeAlpha(0f, time, true);

        Transform blackTransform = black.transform;
        int childs = blackTransform.childCount;
        for (int i = 0; i < childs; i++)
        {
            var img = blackTransform.GetChild(i).GetComponent<Image>();
            img.CrossFadeAlpha(0f, time, true);
        }
    }

    /// <summary>
    /// Mirror of FadeOutBlack, fading to opaque. Callers first run FadeOutBlack(0) so this fade
    /// starts from clear.
    /// </summary>
    private void FadeInBlack(float time)
    {
        black.CrossFadeAlpha(1f, time , true);

        Transform blackTransform = black.transform;
        int childs = blackTransform.childCount;
        for (int i = 0; i < childs; i++)
        {
            var img = blackTransform.GetChild(i).GetComponent<Image>();
            img.CrossFadeAlpha(1f, time, true);
        }
    }

    /// <summary>
    /// Invoked from Start. The overlay is disabled one second later, after the fade ends, so it
    /// stops covering input.
    /// </summary>
    private void FadeBlack()
    {
        FadeOutBlack(1f);
        Invoke("DeactiveBlack", 1f);
    }

    private void DeactiveBlack()
    {
        black.gameObject.active = false;
    }

    /// <summary>
    /// Starts the mode's environment coroutine. Story chapter 2 and endless mode 1 share the storm,
    /// chapter 3 zooms out, chapter 4 switches to side scrolling, and endless mode 2 closes the
    /// cage. Story chapter 1 and endless mode 0 add nothing.
    /// </summary>
    private void InitMode()
    {
        if (mode == -1)
        {
            if (chapter == 2)
            {
                StartCoroutine(ActiveDarkMode());
            }
            else if (chapter == 3)
            {
                StartCoroutine(ActiveChap3());
            }else if (chapter == 4)
            {
                StartCoroutine(ActiveSideScroll());
            }
        }
        else
        {
            if (mode == 1)
            {
                StartCoroutine(ActiveDarkMode());
            }
            else if (mode == 2)
            {
                StartCoroutine(ActiveCage());
            }
        }
    }

    /// <summary>
    /// Hides the spike row's parent and swaps the vertical wall for the horizontal one used when
    /// scrolling sideways.
    /// </summary>
    private IEnumerator ActiveSideScroll()
    {
        spike.parent.gameObject.active = false;
        horizontalWall.active = true;
        verticalWall.active = false;
        yield return null;
    }

    /// <summary>
    /// Two-phase storm that never ends on its own. It first dims the ambient light and raises the
    /// storm lights, then loops random lightning flashes for as long as this object lives.
    /// </summary>
    private IEnumerator ActiveDarkMode()
    {
        // During the first phase, y is the ambient grey level on a 0 to 1 scale.
        float y = 1f;

        yield return new WaitForSeconds(0.5f);

        int time = 0;

        light1.enabled = true;
        light2.enabled = true;

        rain.active = true;
        rainSFX.Play();

        SFXPlayer.Instance.PlaySFX(thunderSFX[UnityEngine.Random.RandomRange(0,thunderSFX.Length)], 1);
        

        // Each frame lowers y by 2.5/255 until y <= 0.7, about 31 frames. Meanwhile light1 rises
        // 0.04 per frame toward 3.9, light2 rises 0.02 toward 1.6 and light3 drops 0.05. Thunder
        // plays whenever time is a multiple of 25, which here means frames 0 and 25.
        while (true)
        {
            if (time % 25 == 0)
            {
                SFXPlayer.Instance.PlaySFX(thunderSFX[UnityEngine.Random.RandomRange(0, thunderSFX.Length)], 1);
            }

            time++;
            y -= 0.009803922f;

            if (light1.intensity < 3.9f)
            {
                light1.intensity += 0.04f;
            }
            if (light2.intensity < 1.6f)
            {
                light2.intensity += 0.02f;
            }
            if (light3.intensity > 0)
            {
                light3.intensity -= 0.05f;
            }

            Color color = new Color(y, y, y);
            RenderSettings.ambientSkyColor = color;
            RenderSettings.ambientGroundColor = color;
            RenderSettings.ambientEquatorColor = color;

            yield return null;

            if (y <= 0.7f)
            {
                break;
            }
        }

        // Once dimmed, light3 is switched off and the HUD and result texts become opaque white so
        // they stay readable.
        light3.enabled = false;
        text_coin.color = new Color(1,1,1,1);
        text_gameOverResult.color = new Color(1, 1, 1, 1);
        text_instruction1.color = new Color(1, 1, 1, 1);
        text_instruction2.color = new Color(1, 1, 1, 1);
        text_totalCoinResult.color = new Color(1, 1, 1, 1);
        text_addAmount.color = new Color(1, 1, 1, 1);

        // From here on, y counts on a 0 to 255 scale.
        y = 0;

        // Each cycle waits a random whole 10 to 19 seconds (int overload), plays thunder and then
        // runs one flash.
        while (true)
        {
            bool doLightning = false;
            yield return new WaitForSeconds(UnityEngine.Random.Range(10, 20));

            SFXPlayer.Instance.PlaySFX(thunderSFX[UnityEngine.Random.RandomRange(0, thunderSFX.Length)], 1);
            doLightning = false;
            // Brightness climbs 20 per frame (0, 20, … 200). Once y passes 200 (220 on the first
            // flash), a second thunder plays and the coroutine holds for 0.1 to 0.8 s. It then
            // dims 2.5 per frame while y >= 15.5, ending at 15, so later flashes climb 15, 35, …
            // 195 and trigger at 215.
            while (true)
            {
                if (!doLightning)
                {
                    if (y > 200)
                    {
                        doLightning = true;
                        SFXPlayer.Instance.PlaySFX(thunderSFX[UnityEngine.Random.RandomRange(0, thunderSFX.Length)], 1);
                        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f,0.8f));
                    }
                    else
                    {
                        Color color = new Color(y / 255f, y / 255f, y / 255f);
                        RenderSettings.ambientSkyColor = color;
                        RenderSettings.ambientGroundColor = color;
                        RenderSettings.ambientEquatorColor = color;
                        y += 20;
                    }
                }
                else
                {
                    if (y >= 15.5f)
                    {
                        Color color = new Color(y / 255f, y / 255f, y / 255f);
                        RenderSettings.ambientSkyColor = color;
                        RenderSettings.ambientGroundColor = color;
                        RenderSettings.ambientEquatorColor = color;
                        y -= 2.5f;
                    }
                    else
                    {
                        break;
                    }
                }


                yield return null;
            }
        }



    }
    /// <summary>
    /// Shakes the camera and lowers upperSpike 0.05 per frame until it reaches local y 4.03. It
    /// then starts BlockGenerator's cage mode and snaps the spike exactly to 4.03.
    /// </summary>
    private IEnumerator ActiveCage()
    {
        CameraShake.Instance.Shake(0.02f,1.5f);
        while (upperSpike.localPosition.y > 4.03f)
        {
            upperSpike.localPosition -= new Vector3(0, 0.05f);
            yield return null;
        }
        BlockGenerator.Instance.ActiveCageMode();
        upperSpike.localPosition = new Vector3(0, 4.03f);
    }

    /// <summary>
    /// ZoomOut and ActiveChap3 ease upperCollider toward y 11.94, and ZoomIn and ToDefaultCam
    /// return it to 7.46. camHolder is moved by the zoom methods.
    /// </summary>
    [SerializeField] private Transform upperCollider;
    [SerializeField] private Transform camHolder;
    [SerializeField] private Transform starHolder;
    [SerializeField]
    private GameObject bgInSide;
    [SerializeField]
    private GameObject bgOutSide;
    [SerializeField]
    private GameObject cageLevel8;
    [SerializeField] private GameObject level8Chapter3Map;
    [SerializeField] Camera mainCam;
    private float cameraSize = 5;

    /// <summary>
    /// True while the view is zoomed out (chapter 3 start or ZoomOut). ContinueClick then skips
    /// reactivating CameraFlow unless zoomOut_SpikeActive is set.
    /// </summary>
    private bool zoomOut;
    private bool zoomOut_SpikeActive;
    /// <summary>
    /// Set by the first Fire1 press in Update, so ActiveGame runs only once per scene.
    /// </summary>
    private bool isActivated;

    /// <summary>
    /// Grows the orthographic size 0.05 per frame until it reaches 8 (60 frames when starting from
    /// 5). It eases the upper collider up and shrinks the score text to half size near the top,
    /// then pins the size at 8. The spike row is hidden and BlockGenerator gets delta 5, as in
    /// ZoomOut.
    /// </summary>
    private IEnumerator ActiveChap3()
    {
        BlockGenerator.Instance.ZoomIn_Chapter3();
        zoomOut = true;
        spike.parent.gameObject.active = false;
        BlockGenerator.Instance.SetDelta(5);
        Vector3 to = new Vector3(0,0,0);
        while (mainCam.orthographicSize < 8)
        {
            mainCam.orthographicSize += 0.05f;
            upperCollider.localPosition = Vector3.Lerp(upperCollider.localPosition, new Vector3(0, 11.94f), 0.05f);
            text_score.transform.localScale = Vector3.Lerp(text_score.transform.localScale, new Vector3(0.5f, 0.5f, 1), 0.5f);
            text_score.transform.localPosition = Vector3.Lerp(text_score.transform.localPosition, new Vector3(0, 34), 0.5f);
            yield return null;
        }
        cameraSize = 8f;
        mainCam.orthographicSize = 8;

        yield return null;
    }

    /// <summary>
    /// type is compared with GameOverReason.SUCCESS, and any other value is handled as a loss. Both
    /// paths stop CameraFlow and schedule ActiveResultUI after delay seconds: 1 normally, and 2 for
    /// a chapter-4 win so CameraMoving can play first.
    /// </summary>
    public void GameOver(int type)
    {
        float delay = 1;
        if (type == GameOverReason.SUCCESS)
        {
            FBManager.Instance.LogCompleteLevel(chapter, level);
            isWon = true;
            resultWinUI.active = true;
            resultLoseUI.active = false;

            if (chapter == 4)
            {
                delay = 2;
                StartCoroutine(CameraMoving());
            }

            // The ad reward is offered until OnReward saves the reward key for this chapter and
            // level. A three-star round gets the bonus button instead of the normal one.
            if (PlayerPrefs.GetInt("Reward" + chapter + "-" + level, 0) == 0)
            {
                if (GetTotalStarThisRound() == 3)
                {
                    rewardBonusBtnAd.active = true;
                    rewardBtnAd.active = false;
                }
                else
                {
                    rewardBtnAd.active = true;
                    rewardBonusBtnAd.active = false;
                }
            }
        }
        else
        {
            // A story loss counts one more retry for this level, saves it and pulses the new
            // number on screen through RetryTimeFX.
            if (mode == -1)
            {
                FBManager.Instance.LogRetryTime(chapter, level);
                replayBtnText.text = "Replay<size=70>\n-1 <sprite=4>";
                PlayerPrefs.SetInt("RetryTime_Chapter" + chapter + "_Level" + level, PlayerPrefs.GetInt("RetryTime_Chapter" + chapter + "_Level" + level, 0) + 1);
                StartCoroutine(RetryTimeFX());
            }
            else {
                replayBtnText.text = "Replay<size=70>\n-1 <sprite=4>";
            }
            if (BGOutsideController.Instance != null)
            {
                BGOutsideController.Instance.Deactive();
            }
            // With no energy left, retrying needs a rewarded ad, so the ad retry button is shown.
            if (EnergyManager.Instance.GetEnergy() <= 0)
            {
                retryBtnAd.gameObject.active = true;
            }
            else
            {
                retryBtnAd.gameObject.active = false;
            }

            isWon = false;
            resultWinUI.active = false;
            resultLoseUI.active = true;
        }

        DeactiveGame();
        CameraFlow.Instance.Deactive();
        Invoke("ActiveResultUI", delay);
    }

    /// <summary>
    /// Pans the camera 14 units right, with speed starting at 0.01 and growing 0.0025 per frame.
    /// After n frames it has moved about 0.01n + 0.00125n(n-1), so it comes within 8 units of the
    /// end near frame 66 and finishes near frame 103. Once within 8 units, black2 fades in over one
    /// second.
    /// </summary>
    IEnumerator CameraMoving()
    {
        Transform cameraFlow = CameraFlow.Instance.transform;
        float vel = 0.01f;
        float to = cameraFlow.position.x + 14;
        bool fadeStarted = false;
        while (cameraFlow.position.x < to)
        {
            cameraFlow.localPosition += new Vector3(vel,0);

            vel += 0.0025f;
            if (!fadeStarted)
            {
                if (to - cameraFlow.position.x < 8)
                {
                    fadeStarted = true;
                    black2.gameObject.active = true;
                    black2.CrossFadeAlpha(0, 0, true);
                    black2.CrossFadeAlpha(1, 1, true);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Shows the updated retry count, grows the text by 0.04 per frame from 1 to about 1.32 (8
    /// frames), then shrinks it by 0.008 per frame (about 40 frames) and snaps it back to 1.
    /// </summary>
    private IEnumerator RetryTimeFX()
    {
        text_score.text = PlayerPrefs.GetInt("RetryTime_Chapter" + chapter + "_Level" + level, 0) + string.Empty;
        while (text_score.transform.localScale.x < 1.3f)
        {
            text_score.transform.localScale += new Vector3(0.04f, 0.04f);
            yield return null;
        }
        while (text_score.transform.localScale.x > 1f)
        {
            text_score.transform.localScale -= new Vector3(0.008f, 0.008f);
            yield return null;
        }
        text_score.transform.localScale = new Vector3(1, 1);
    }

    private void DeactiveGame()
    {
        CameraFlow.Instance.Deactive();
    }

    /// <summary>
    /// Waits 1 s, then for each of the first total stars (at most three) plays its burst and pop
    /// sound. It eases the star's scale from zero toward its stored scale by a quarter of the gap
    /// per frame and waits 0.5 s before the next one. A full set of three adds the chime and the
    /// fireworks.
    /// </summary>
    IEnumerator StarPopUp(int total)
    {
        int i = 0;

        yield return new WaitForSeconds(1f);

        while (i < total)
        {
            Vector3 scale = stars[i].transform.localScale;

            stars[i].active = true;
            stars[i].transform.localScale = Vector2.zero;

            blowPS[i].Play();
            SFXPlayer.Instance.PlaySFX(starPopUpSFX[i], 0.8f);
            while (stars[i].transform.localScale.x < scale.x - 0.1f)
            {
                stars[i].transform.localScale = Vector3.Lerp( stars[i].transform.localScale, scale, 0.25f );
                yield return null;
            }
            stars[i].transform.localScale = scale;

            i++;

            if (i == 3)
            {
                break;
            }
            yield return new WaitForSeconds(0.5f);
        }

        if (total == 3)
        {
            SFXPlayer.Instance.PlaySFX(gotAllStarChimeSFX, 1);
            fireWorkPS.active = true;
        }
    }

    /// <summary>
    /// Marks that the bird was saved this round. A win then unlocks it in ActiveResultUI, and
    /// ContinueClick clears the mark.
    /// </summary>
    public void SaveBird()
    {
        saveBird = true;
    }

    /// <summary>
    /// Maps a world point to coordinates relative to the canvas centre. For example, with a canvas
    /// 1080 wide and a viewport x of 0.75, x = 810 - 540 = 270.
    /// </summary>
    private Vector3 ConvertToUIPosition(Vector3 pos)
    {
        Vector3 uiPos = new Vector3();

        Vector3 viewportPosition = Camera.main.WorldToViewportPoint(pos);
        uiPos.x = viewportPosition.x * mainCanvasRect.sizeDelta.x - (mainCanvasRect.sizeDelta.x * 0.5f);
        uiPos.y = viewportPosition.y * mainCanvasRect.sizeDelta.y - (mainCanvasRect.sizeDelta.y * 0.5f);
        return uiPos;
    }

    /// <summary>
    /// Pops a star icon at the player's screen position, overshoots its scale by 0.15, then
    /// settles. It then flies to its slot: time grows by deltaTime/2 and serves as the lerp factor
    /// from the current position, so the icon decelerates and lands within 2 s.
    /// </summary>
    private IEnumerator ShowStar(int index)
    {
        Transform t = starsUI[index];

        t.gameObject.active = true;

        Vector3 to = t.localPosition;

        Vector3 playerUIPos = ConvertToUIPosition(PlayerController.Instance.GetPosition());
        Vector3 from = new Vector3(playerUIPos.x,playerUIPos.y);
        Vector3 toScale = t.localScale;

        t.localPosition = from;
        t.localScale = Vector3.zero;

        EffectController.Instance.BlowEffect3(PlayerController.Instance.GetPosition());

        // Reads the slot's resting position and scale before moving the icon, so the fly-in
        // returns it to exactly where the layout put it.
        while (t.localScale.x < toScale.x + 0.1f)
        {
            t.localScale = Vector3.Lerp(t.localScale, toScale + new Vector3(0.15f, 0.15f), 0.1f);
            yield return null;
        }
        while (t.localScale.x > toScale.x + 0.05f)
        {
            t.localScale = Vector3.Lerp(t.localScale, toScale, 0.1f);
            yield return null;
        }
        t.localScale = toScale;


        float time = 0;
        float timeToMove = 2f;

        while (time < 1)
        {

            time += Time.deltaTime / timeToMove;

            t.localPosition = Vector3.Lerp(t.localPosition, to, time);
            yield return null;
        }

        t.localPosition = to;

        yield return null;
    }

    /// <summary>
    /// index is which of the level's stars was taken (0 to 2). The icon uses the next free slot, so
    /// collecting star 2 first fills slot 0.
    /// </summary>
    public void SetStar(int index)
    {
        starBool[index] = true;
        SFXPlayer.Instance.PlaySFX(collectStarSFX,0.8f);
        StartCoroutine(ShowStar(starUIIndex));
        starUIIndex++;
    }

    /// <summary>
    /// Remembers which bird this level holds. ActiveResultUI unlocks key Bird(index + 1) and shows
    /// birdSprites[index].
    /// </summary>
    public void SetBird(int index)
    {
        unlockBirdIndex = index;
    }

    /// <summary>
    /// Counts true entries in starBool, from 0 to 3.
    /// </summary>
    private int GetTotalStarThisRound()
    {
        int amount = 0;
        for (int i = 0; i < 3; i++)
        {
            if (starBool[i])
                amount++;
        }
        return amount;
    }

    /// <summary>
    /// Fills the result screen once GameOver's delay ends. Story mode records stars, bird, progress
    /// and rewards; endless mode records the best score. Both then count up the coins.
    /// </summary>
    private void ActiveResultUI()
    {
        int thisRound = 0;
        if (mode == -1)
        {
            // Submits the saved star total of all unlocked levels with 0 as the second argument.
            // Endless mode below passes mode + 1 instead.
            Support.Instance.SubmitScore(GetTotalStar(), 0);
            // Stars already saved for this level before this round.
            int gotStarBefore = 0;
            text_levelResult.text = "<size=80>chapter " + chapter + "\n<size=40>level " + level;
            for (int s = 0; s < 3; s++)
            {
                if (PlayerPrefs.GetInt("GetStar-" + chapter + "-" + level + "-" + s, 0) == 1)
                {
                    gotStarBefore++;
                }
            }

            if (isWon)
            {
                // Tutorial becomes 2 after any story win. ActiveGame only runs the tutorial when
                // the value is 1.
                PlayerPrefs.SetInt("Tutorial", 2);
                // A saved bird is recorded per level, unlocked as Bird(unlockBirdIndex + 1) and
                // shown together with the coin reward panel.
                if (saveBird)
                {
                    PlayerPrefs.SetInt("SaveBird-" + chapter + "-" + level, 1);
                    PlayerPrefs.SetInt("Bird" + (unlockBirdIndex + 1), 1);
                    unlockBird.active = true;
                    birdUnlockedImage.sprite = birdSprites[unlockBirdIndex];
                    rewardCoin.active = true;
                }

                for (int i = 0; i < 3; i++)
                {
                    if (starBool[i])
                    {
                        thisRound++;
                    }
                }

                int theMax = Mathf.Max(gotStarBefore, thisRound);
                FBManager.Instance.LogPassLevel(chapter, level, gotStarBefore, PlayerPrefs.GetInt("RetryTime_Chapter" + chapter + "_Level" + level, 0));
                // Stars are written only when this round beats the saved count, and only the ones
                // collected now are set; earlier keys stay. For example, if stars 0 and 1 were
                // saved and this round got 0, 1 and 2, all three keys are set. If 0 and 2 were
                // saved and this round got only 1, nothing is written.
                if (thisRound > gotStarBefore)
                {
                    for (int s = 0; s < 3; s++)
                    {
                        if (starBool[s])
                        {
                            PlayerPrefs.SetInt("GetStar-" + chapter + "-" + level + "-" + s, 1);
                        }
                    }
                }

                // LevelUp counts stars from PlayerPrefs for its chapter requirement and
                // endless-unlock checks, so it must run after the star keys above are saved.
                LevelUp();

                FreeEnergyReward();

                // The rating prompt appears at fixed levels of each chapter until Rate is saved by
                // OnApplicationPause.
                if (PlayerPrefs.GetInt("Rate", 0) == 0)
                {
                    if (chapter == 1)
                    {
                        if (level == 6 || level == 9 || level == 11 || level == 16)
                        {
                            ratePanel.active = true;
                        }
                    }
                    else if (chapter == 2)
                    {
                        if (level == 6 || level == 9 || level == 11 || level == 16)
                        {
                            ratePanel.active = true;
                        }
                    }
                    else if (chapter == 3)
                    {
                        if (level == 6)
                        {
                            ratePanel.active = true;
                        }
                    }else if (chapter == 4)
                    {
                        if (level == 6 || level == 9 || level == 11 || level == 16)
                        {
                            ratePanel.active = true;
                        }
                    }
                }
            }

            // thisRound stays 0 on a loss, so the star animation only plays on a win that
            // collected stars.
            if (thisRound!= 0)
            {
                StartCoroutine(StarPopUp(thisRound));
            }
            starUIHolder.active = false;
        }
        else
        {
            // The best score for this endless mode is updated before being shown and submitted.
            PlayerPrefs.SetInt("BestEndless" + mode, Mathf.Max(score, PlayerPrefs.GetInt("BestEndless" + mode, 0)));
            text_scoreResult.text = score + " PTS";
            text_hiScoreResult.text = "BEST: " + PlayerPrefs.GetInt("BestEndless" + mode, 0) + " PTS";

            Support.Instance.SubmitScore(PlayerPrefs.GetInt("BestEndless" + mode, 0), mode + 1);
        }

        PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin", 0) );
        // The total starts at the saved coins minus this session's earnings, so CoinSumUpResult
        // can count it up to the saved value.
        text_totalCoinResult.text = PlayerPrefs.GetInt("Coin", 0) - earnedCoin + string.Empty;

        StartCoroutine(CoinSumUpResult());

        resultUI.gameObject.active = true;
        gameUI.gameObject.active = false;

        if (EnergyManager.Instance.GetEnergy() <= 0)
        {
            MessageDialog.Instance.ShowMessage("Aww, you have no <sprite=4> left\nClick <size=50>Retry</size> to watch an Ad and gain <size=70>4<sprite=4>");
        }
    }

    /// <summary>
    /// Grants energy once per level, on its first win. Three stars give up to 4, otherwise up to 2,
    /// capped at the room left below the maximum. For example, with 8 of 10 energy, three stars
    /// give 2. The key is saved even when nothing was granted.
    /// </summary>
    private void FreeEnergyReward()
    {
        if (PlayerPrefs.GetInt("RewardEnergy" + chapter + "-" + level, 0) == 0)
        {
            int current = EnergyManager.Instance.GetEnergy();
            int max = EnergyManager.Instance.GetMaxEnergy();
            int toMax = max - current;
            
            bonusEnergyText.text = string.Empty;

            if (GetTotalStarThisRound() == 3)
            {
                
                int value = Mathf.Min(toMax, 4);

                if (value > 0)
                {
                    RewardFreeEnergy(value);
                    StartCoroutine(EnergyRefillResult(value));
                }
            }
            else
            {
                int value = Mathf.Min(toMax, 2);
                if (value > 0)
                {
                    RewardFreeEnergy(value);
                    StartCoroutine(EnergyRefillResult(value));
                }
            }

            PlayerPrefs.SetInt("RewardEnergy" + chapter + "-" + level, 1);
        }
    }

    /// <summary>
    /// Waits 0.5 s, grows the "+n" label by 0.1 per frame to full size (10 frames), holds 1 s,
    /// counts n down one per frame, then shrinks it by 0.15 per frame and clears it.
    /// </summary>
    private IEnumerator EnergyRefillResult(int amount)
    {
        yield return new WaitForSeconds(0.5f);
        bonusEnergyText.text = "+" + amount + "<sprite=4>";

        Transform _bonusEnergyTransform = bonusEnergyText.transform;
        _bonusEnergyTransform.localScale = Vector3.zero;
        while (_bonusEnergyTransform.localScale.x < 1)
        {
            _bonusEnergyTransform.localScale += new Vector3(0.1f,0.1f);
            yield return null;
        }
        _bonusEnergyTransform.localScale = Vector3.one;

        yield return new WaitForSeconds(1f);

        while (amount > 0)
        {
            amount--;

            bonusEnergyText.text = "+" + amount + "<sprite=4>";
            yield return null;
        }

        while (_bonusEnergyTransform.localScale.x > 0)
        {
            _bonusEnergyTransform.localScale -= new Vector3(0.15f, 0.15f);
            yield return null;
        }
        bonusEnergyText.text = string.Empty;
        yield return null;
    }

    /// <summary>
    /// Same popup shape as EnergyRefillResult, but the count-down also drives the total. For
    /// example, with 30 earned and 130 saved, the total runs 100 to 130 over 30 frames while the
    /// label runs 30 to 0.
    /// </summary>
    private IEnumerator CoinSumUpResult()
    {
        yield return new WaitForSeconds(0.5f);

        int earn = earnedCoin;
        bonusGemText.text = "+" + earnedCoin + "<sprite=2>";

        Transform _bonusGemTransform = bonusGemText.transform;
        _bonusGemTransform.localScale = Vector3.zero;
        while (_bonusGemTransform.localScale.x < 1)
        {
            _bonusGemTransform.localScale += new Vector3(0.1f, 0.1f);
            yield return null;
        }
        _bonusGemTransform.localScale = Vector3.one;

        yield return new WaitForSeconds(1f);

        // Both values are read after the 1.5 s of animation, so coins saved meanwhile (for example
        // by OnReward) are included.
        int lastCoin = PlayerPrefs.GetInt("Coin", 0) - earnedCoin;
        int currentCoin = PlayerPrefs.GetInt("Coin", 0);

        if (earn != 0)
        {
            SFXPlayer.Instance.PlaySFX(addGemSFX2, 1);
        }

        while (lastCoin < currentCoin)
        {
            earn--;
            bonusGemText.text = "+" + earn + "<sprite=2>";
            lastCoin++;
            text_totalCoinResult.text = lastCoin + string.Empty;
            yield return null;
        }

        while (_bonusGemTransform.localScale.x > 0)
        {
            _bonusGemTransform.localScale -= new Vector3(0.15f, 0.15f);
            yield return null;
        }

        bonusGemText.text = string.Empty;

        text_totalCoinResult.text = PlayerPrefs.GetInt("Coin", 0) + string.Empty;
        text_earnedCoinResult.text = "Total Gem: " + earnedCoin + "<sprite=2>";
    }

    /// <summary>
    /// Hides child 0 of the reward-coin panel, fades child 2's text, and increments
    /// CurrentSpinCoin. An unset value counts as 1, so the first claim stores 2.
    /// </summary>
    public void ClaimCoin()
    {
        rewardCoin.transform.GetChild(0).gameObject.active = false;
        rewardCoin.transform.GetChild(2).GetComponent<TextMeshProUGUI>().CrossFadeAlpha(0, 1,true);
        PlayerPrefs.SetInt("CurrentSpinCoin", PlayerPrefs.GetInt("CurrentSpinCoin", 1) + 1);
    }

    /// <summary>
    /// Paid revive: costs 100 coins and is allowed once per scene through isResurected. It clears
    /// the saved-bird mark, resets this session's earnings, hides the result screen and restores
    /// the game UI.
    /// </summary>
    public void ContinueClick()
    {
        click = false;
        if (isResurected)
        {
            MessageDialog.Instance.ShowMessage("You can't continue anymore!");
            return;
        }
        int coin = PlayerPrefs.GetInt("Coin", 0);
        if (coin >= 100)
        {
            FBManager.Instance.LogResurection();
            saveBird = false;
            isResurected = true;
            PlayerController.Instance.Resurect();
            coin -= 100;
            totalCoin -= 100;
            earnedCoin = 0;
            PlayerPrefs.SetInt("Coin", coin);
            text_totalCoinResult.text = coin + string.Empty;
            starUIHolder.active = true;
            resultUI.gameObject.active = false;
            gameUI.gameObject.active = true;
            // Chapter 3 never reactivates CameraFlow here. Other chapters restart it unless in
            // endless mode 2 or zoomed out, and also whenever the zoomed-out spike flag is set.
            if (chapter != 3)
            {
                if (mode != 2 && !isZoomOut())
                {
                    CameraFlow.Instance.Active();
                }

                if (zoomOut_SpikeActive)
                {
                    CameraFlow.Instance.Active();
                }
                
                if (BGOutsideController.Instance != null)
                {
                    BGOutsideController.Instance.Active();
                }
            }

        }
        else MessageDialog.Instance.ShowMessage("No gem no resurect\nYou need 100<sprite=2>");
    }
    /// <summary>
    /// Saves the music volume and ducks it to 0.05, stops the outside background, shows the pause
    /// UI and freezes time. Update ignores input at time scale 0, so escape cannot pause again.
    /// </summary>
    public void PauseClick()
    {
        

        currentVolume = bgMusic.volume;

        bgMusic.volume = 0.05f;

        if (BGOutsideController.Instance != null)
        {
            BGOutsideController.Instance.Deactive();
        }

        pauseUI.gameObject.active = true;
        Time.timeScale = 0;

        canPause = true;
    }

    /// <summary>
    /// Restores volume and time, then closes the pause UI if it is open, otherwise the tutorial UI,
    /// because the same button resumes both.
    /// </summary>
    public void UnpauseClick()
    {
        if (!canPause)
            return;

        canPause = false;

        bgMusic.volume = currentVolume;

        Time.timeScale = 1;
        if (pauseUI.gameObject.active)
        {
            pauseUI.gameObject.active = false;
        }
        else if (tutorialUI.active) tutorialUI.active = false;

        if (BGOutsideController.Instance != null)
        {
            BGOutsideController.Instance.Active();
        }
    }

    /// <summary>
    /// The time scale is restored first because Invoke and the fade run on scaled time. The overlay
    /// is forced clear, faded to black over 0.2 s, and Home runs at 0.3 s, after the fade.
    /// </summary>
    public void HomeClick()
    {
        if (click)
        {
            return;
        }

        click = true;
        Time.timeScale = 1;
        SFXPlayer.Instance.PlaySFX(reloadSFX,0.8f);

        getReward = true;
        black.gameObject.active = true;
        FadeOutBlack(0f);
        FadeInBlack(0.2f);
        Invoke("Home", 0.3f);
    }

    /// <summary>
    /// Pending intros take precedence in this order; otherwise the Menu scene loads. Each intro
    /// saves its key first so the Intro scene can tell which one to play.
    /// </summary>
    private void Home()
    {
        System.GC.Collect();

        if (introChapter2)
        {
            PlayerPrefs.SetInt("IntroChapter2", 1);
            LoadScene("Intro");
        }
        else if (introChapter3)
        {
            PlayerPrefs.SetInt("IntroChapter3", 1);
            LoadScene("Intro");
        }
        else if (introEnemy)
        {
            PlayerPrefs.SetInt("IntroEnemy", 1);
            LoadScene("Intro");
        }
        else if (introLaserGun)
        {
            PlayerPrefs.SetInt("IntroEagleLaser", 1);
            LoadScene("Intro");
        }
        else if (introEnding)
        {
            PlayerPrefs.SetInt("IntroEnding", 1);
            LoadScene("Intro");
        }
        else
            LoadScene("Menu");
    }

    /// <summary>
    /// Both modes spend one energy. If DecreaseEnergy refuses, click is cleared so the button works
    /// again. Story mode re-saves the current chapter and level so Retry reloads this same level.
    /// </summary>
    public void RetryClick()
    {
        if (click)
        {
            return;
        }

        click = true;

        if (mode == -1)
        {
            if (!EnergyManager.Instance.DecreaseEnergy(1))
            {
                click = false;
                return;
            }

            PlayerPrefs.SetInt("Chapter", chapter);
            PlayerPrefs.SetInt("Level", level);
        }
        else
        {
            if (!EnergyManager.Instance.DecreaseEnergy(1))
            {
                click = false;
                return;
            }
        }

        // ROUND_TIL_AD is static, so it survives scene reloads. Once it exceeds
        // InterstitialAdCount for the current phase (default 100), an interstitial is shown and
        // the count restarts. For example, with a count of 3, the fourth retry or next-level press
        // shows the ad.
        ROUND_TIL_AD++;
        if (PlayerPrefs.GetInt("Ads", 0) == 0)
        {
            int currentPhase = PlayerPrefs.GetInt("CurrentPhase", 1);
            Debug.Log("ROUND: " + ROUND_TIL_AD + "    " + PlayerPrefs.GetInt("InterstitialAdCount" + currentPhase , 100));
            if (ROUND_TIL_AD > PlayerPrefs.GetInt("InterstitialAdCount" + currentPhase, 100))
            {
                Debug.Log("SHOW VIDEO AD");
                Support.Instance.ShowInterstitialAd();
                ROUND_TIL_AD = 0;
            }
        }

        getReward = true;
        black.gameObject.active = true;
        FadeOutBlack(0f);
        FadeInBlack(0.2f);
        SFXPlayer.Instance.PlaySFX(reloadSFX, 0.8f);
        Invoke("Retry", 0.2f);
    }

    /// <summary>
    /// Re-enables the Home, Retry and Next buttons after click locked them.
    /// </summary>
    public void SetCanClickRetryAndHomeButton()
    {
        click = false;
    }

    /// <summary>
    /// Without an initialised rewarded ad it shows a message and unlocks the button. Otherwise
    /// click stays set while the "RETRY_AD" ad is requested.
    /// </summary>
    public void RetryAdClick()
    {
        if (click)
        {
            return;
        }

        click = true;

        if (!Support.Instance.IsRewardedAdInit())
        {
            MessageDialog.Instance.ShowMessage("<size=40>You need some Wifi to continue the adventure");
            click = false;
            return;
        }

        Support.Instance.ShowRewardedAd("RETRY_AD");
    }

    /// <summary>
    /// Grants 4 energy and reloads like RetryClick, but without spending energy or counting toward
    /// the interstitial.
    /// </summary>
    public void OnRetryAd()
    {
        if (mode == -1)
        {
            PlayerPrefs.SetInt("Chapter", chapter);
            PlayerPrefs.SetInt("Level", level);
        }
        EnergyManager.Instance.IncreaseEnergy(4,true);
        black.gameObject.active = true;
        FadeOutBlack(0f);
        FadeInBlack(0.2f);
        SFXPlayer.Instance.PlaySFX(reloadSFX, 0.8f);
        Invoke("Retry", 0.2f);
    }

    /// <summary>
    /// While MenuTutorial is unset, it returns to Game until the level 1-1 energy reward has been
    /// claimed, and to Menu after that. Otherwise pending intros win; if chapter 3's end was
    /// reached without enough stars it goes to Menu, and in all other cases Game, which loads the
    /// Chapter and Level keys last saved.
    /// </summary>
    private void Retry()
    {
        if (PlayerPrefs.GetInt("MenuTutorial", 0) == 0)
        {
            if (PlayerPrefs.GetInt("RewardEnergy" + 1 + "-" + 1, 0) == 0)
            {
                LoadScene("Game");
            }
            else
            {
                LoadScene("Menu");
            }
        }
        else if (introChapter2)
        {
            PlayerPrefs.SetInt("IntroChapter2", 1);
            LoadScene("Intro");
        }
        else if (introChapter3)
        {
            PlayerPrefs.SetInt("IntroChapter3", 1);
            LoadScene("Intro");
        }
        else if (introEnemy)
        {
            PlayerPrefs.SetInt("IntroEnemy", 1);
            LoadScene("Intro");
        }
        else if (introLaserGun)
        {
            PlayerPrefs.SetInt("IntroEagleLaser", 1);
            LoadScene("Intro");
        }
        else if (introEnding)
        {
            PlayerPrefs.SetInt("IntroEnding", 1);
            LoadScene("Intro");
        }
        else if (!isEnoughStar && introChapter4)
        {
            LoadScene("Menu");
        }
        else
            LoadScene("Game");
    }

    public void LoadScene(string scene)
    {
        StartCoroutine(Load(scene));
    }

    /// <summary>
    /// Activation is held back while loading. Unity reports 0.9 progress once loading is complete
    /// but activation is pending, so the loop waits for that and then lets the scene switch. Single
    /// mode unloads this scene.
    /// </summary>
    IEnumerator Load(string scene)
    {
        //Loading scene async
        AsyncOperation async = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);
        async.allowSceneActivation = false;
        float timer = 0;
        while (async.progress < 0.9f)
        {

            yield return null;
        }
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Records when the store page was opened so OnApplicationPause can measure the time away.
    /// </summary>
    public void OpenRate()
    {
        Support.Instance.OpenURL(Support.Instance.link_ANDROID);
        openRateTime = DateTime.Now;
    }

    /// <summary>
    /// Runs on resume (pause false) while the rating panel is up and the page was opened. Returning
    /// within 6 seconds only shows a message and logs false. Otherwise it adds 50 coins with the
    /// count-up, gives 2 energy, saves Rate so the prompt is not offered again, and closes the
    /// panel.
    /// </summary>
    void OnApplicationPause(bool pause)
    {

        if (ratePanel.active && !pause && openRateTime != default(DateTime))
        {
            if ((DateTime.Now.Subtract(openRateTime)).TotalSeconds < 6)
            {
                MessageDialog.Instance.ShowMessage("Hmm, did you really do it??\n\nreward: <size=100>50<sprite=2></size> <size=70>+ <size=100>3<sprite=4></size>");
                FBManager.Instance.LogRated(false);
            }
            else
            {
                PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin", 0) + 50);
                earnedCoin = 50;
                StartCoroutine(CoinSumUpResult());
                RewardFreeEnergy(2);
                StartCoroutine(EnergyRefillResult(2));
                PlayerPrefs.SetInt("Rate", 1);
                FBManager.Instance.LogRated(true);
                if (ratePanel.active)
                {
                    ratePanel.GetComponent<Animator>().SetTrigger("Close");
                }
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Allows one rewarded-ad request per scene and remembers the coin value for OnReward.
    /// </summary>
    public void GetRewardClick(int value)
    {
        if (getReward)
        {
            return;
        }
        getReward = true;

        rewardValue = value;
        Support.Instance.ShowRewardedAd("REWARD_COIN_3STARS_COMPLETED");
    }

    /// <summary>
    /// Hides both reward buttons, saves the level's reward key so they are not offered again, banks
    /// rewardValue coins and animates them, then zeroes rewardValue.
    /// </summary>
    public void OnReward()
    {
        rewardBtnAd.active = rewardBonusBtnAd.active = false;
        PlayerPrefs.SetInt("Reward" + chapter + "-" + level, 1);
        if (rewardValue == 25)
        {
            FBManager.Instance.LogGetRewardCompleted();
        }
        else
        {
            FBManager.Instance.LogGetRewardBonus();
        }
        PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin", 0) + rewardValue);
        earnedCoin = rewardValue;
        StartCoroutine(CoinSumUpResult());
        rewardValue = 0;
    }

    public void AddCoin(int amount)
    {
        StartCoroutine(Add(amount));
    }

    /// <summary>
    /// Saves the final coin count at once, then animates. Bonuses below 10 step by 1 per frame,
    /// larger ones by bonus/10. For example, 25 steps by 2, overshoots to +26 on frame 13, and the
    /// final lines correct both texts to the exact target.
    /// </summary>
    IEnumerator Add(int bonusCoin)
    {
        int currentCoin = PlayerPrefs.GetInt("Coin", 0);
        int targetCoin = currentCoin + bonusCoin;
        int targetEarnedCoin = earnedCoin + bonusCoin;
        PlayerPrefs.SetInt("Coin", targetCoin);
        while (currentCoin < targetCoin)
        {
            SFXPlayer.Instance.PlaySFX(addCoinSFX, 1);
            if (bonusCoin < 10)
            {
                currentCoin++;
                earnedCoin++;
            }
            else
            {
                currentCoin += bonusCoin / 10;
                earnedCoin += bonusCoin / 10;
            }
            text_earnedCoinResult.text = "Total gem: " + earnedCoin + " gem";
            text_totalCoinResult.text = currentCoin + string.Empty;
            yield return null;
        }
        earnedCoin = targetEarnedCoin;
        text_earnedCoinResult.text = "Total gem: " + targetEarnedCoin + " gem";
        text_totalCoinResult.text = targetCoin + string.Empty;
    }

    /// <summary>
    /// Adds energy one unit per IncreaseEnergy call, value times.
    /// </summary>
    public void RewardFreeEnergy(int value)
    {
        for (int i = 0; i < value; i++)
        {
            EnergyManager.Instance.IncreaseEnergy(1);
        }
    }

    public void Share()
    {
        Support.Instance.Share();
    }

    private void ResetDelta()
    {
        isDelta = true;
    }

    /// <summary>
    /// Only endless modes add to the score here. Every call still tints the background and spins
    /// BackGroudController. At scores 20, 30, … 70, CameraFlow.SetSpeed is called, six times in
    /// all.
    /// </summary>
    public void UpdateScore()
    {
        if (mode != -1)
        {
            score++;
            text_score.text = score.ToString();
            if (score >= bestEndless)
            {
                bestEndless = score;
                text_levelGame.text = "<size=45>New Best: <size=80>" + bestEndless;
            }
        }
        ChangeBackGroundColor();
        BackGroudController.Instance.Spin();
        if (score >= 20 && score <= 70)
        {
            if (score % 10 == 0)
                CameraFlow.Instance.SetSpeed();
        }
    }

    /// <summary>
    /// Unlocks the next endless mode (Mode key with mode + 1) and flags GetNewMode.
    /// </summary>
    public void UnlockMode()
    {
        PlayerPrefs.SetInt("GetNewMode", 1);
        SFXPlayer.Instance.PlaySFX(unlockSFX,1f);
        PlayerPrefs.SetInt("Mode" + (mode + 1), 1);
    }

    /// <summary>
    /// Saves coins immediately, so a loss keeps them. If a "+n" popup is already showing, it
    /// restarts its one-second timer and shows only the newest amount.
    /// </summary>
    public void UpdateCoin(int amount)
    {
        earnedCoin += amount;
        totalCoin += amount;
        PlayerPrefs.SetInt("Coin", totalCoin);
        text_coin.text = earnedCoin + string.Empty;
        if (isAdding)
        {
            addTimer = 1f;
            text_addAmount.text = "+" + amount;
        }
        else
        {
            StartCoroutine(AddAmount(amount));
        }
    }

    /// <summary>
    /// Seconds left on the "+n" popup. UpdateCoin resets it to 1 to keep the popup up.
    /// </summary>
    float addTimer = 1f;
    /// <summary>
    /// Fades the label in, waits until addTimer runs out (deltaTime is 0 while paused, so the wait
    /// also pauses), then clears it and rearms the timer.
    /// </summary>
    IEnumerator AddAmount(int amount)
    {
        isAdding = true;
        text_addAmount.text = "+" + amount;
        text_addAmount.CrossFadeAlpha(1, 0.2f, false);

        while (addTimer > 0)
        {
            addTimer -= Time.deltaTime;
            yield return null;
        }

        isAdding = false;
        lastAmount = amount;
        addTimer = 1f;

        text_addAmount.text = string.Empty;
    }

    private bool isDelta = true;

    /// <summary>
    /// Picks a random light tint with each channel from 216 to 255 (int overload, upper bound
    /// excluded).
    /// </summary>
    private void ChangeBackGroundColor()
    {
        Vector3 target = new Vector3(UnityEngine.Random.Range(216, 256), UnityEngine.Random.Range(216, 256), UnityEngine.Random.Range(216, 256));
        StartCoroutine(TweenColor(target));
    }

    /// <summary>
    /// Works on a 0 to 255 scale, truncating the current colour. Each frame it moves 10% of the
    /// remaining gap for 0.5 s, about 30 frames at 60 fps, covering roughly 96% of the distance.
    /// Each call starts its own tween.
    /// </summary>
    private IEnumerator TweenColor(Vector3 color)
    {
        Color current = backGroundSR.color;
        Vector3 currentColor = new Vector3((int)(current.r * 255),(int)(current.g * 255),(int)(current.b * 255));
        float timer = 0.5f;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            currentColor = Vector3.Lerp(currentColor, color, 0.1f);
            current.r = currentColor.x / 255;
            current.g = currentColor.y / 255;
            current.b = currentColor.z / 255;
            backGroundSR.color = current;
            yield return null;
        }
    }

    /// <summary>
    /// Three one-time tutorial steps, each saved under Tut1 to Tut3 once shown. Each freezes time,
    /// waits a number of frames (110, then 20) so the tap that opened it cannot dismiss it, and
    /// then shows the continue button. Steps 2 and 3 wait until the camera rises to local y 3.5 and
    /// 12.68135. Frame waits with yield null still advance at time scale 0.
    /// </summary>
    private IEnumerator Tutorial()
    {
        int t = 110;
        continueTutorial.active = false;
        TextMeshProUGUI tutText = continueTutorial.GetComponentInChildren<TextMeshProUGUI>(true);
        tutText.text = "Okay, tap to fly";
        if (PlayerPrefs.GetInt("Tut1", 0) == 0)
        {
            currentVolume = bgMusic.volume;

            bgMusic.volume = 0.05f;

            tutorialUI.active = true;
            tutorialUI.transform.GetChild(2).gameObject.active = true;
            Time.timeScale = 0;

            while (t > 0)
            {
                t--;
                yield return null;
            }

            canPause = true;
            continueTutorial.active = true;
            PlayerPrefs.SetInt("Tut1",1);
        }

        Transform cam = CameraFlow.Instance.transform;

        if (PlayerPrefs.GetInt("Tut2", 0) == 0)
        {
            while (true)
            {
                if (cam.localPosition.y >= 3.5f)
                {
                    continueTutorial.active = false;
                    tutText.text = "I know";
                    currentVolume = bgMusic.volume;
                    bgMusic.volume = 0.05f;

                    tutorialUI.active = true;
                    tutorialUI.transform.GetChild(2).gameObject.active = false;
                    tutorialUI.transform.GetChild(3).gameObject.active = true;
                    Time.timeScale = 0;

                    t = 20;

                    while (t > 0)
                    {
                        t--;
                        yield return null;
                    }

                    continueTutorial.active = true;
                    canPause = true;
                    break;
                }
                yield return null;
            }
            PlayerPrefs.SetInt("Tut2",1);
        }

        if (PlayerPrefs.GetInt("Tut3", 0) == 0)
        {
            while (true)
            {
                if (cam.localPosition.y >= 12.68135f)
                {
                    tutText.text = "Let's do it";
                    continueTutorial.active = false;
                    currentVolume = bgMusic.volume;

                    bgMusic.volume = 0.05f;

                    tutorialUI.active = true;
                    tutorialUI.transform.GetChild(3).gameObject.active = false;
                    tutorialUI.transform.GetChild(4).gameObject.active = true;
                    Time.timeScale = 0;

                    t = 20;
                    while (t > 0)
                    {
                        t--;
                        yield return null;
                    }

                    continueTutorial.active = true;
                    canPause = true;
                    break;
                }
                yield return null;
            }
            PlayerPrefs.SetInt("Tut3", 1);
        }
        

        FBManager.Instance.LogPassTutorial(true);
    }

    /// <summary>
    /// Called once, on the first tap. It starts the tutorial if pending and the mode's environment,
    /// then sets up music, player, camera and background per chapter or endless mode. Finally it
    /// shows the game UI and hides the title.
    /// </summary>
    public void ActiveGame()
    {
        if (PlayerPrefs.GetInt("Tutorial", 0) == 1)
        {
            StartCoroutine(Tutorial());    
        }
        InitMode();

        if (chapter != 3)
            BlockGenerator.Instance.ActiveCheckPosition();

        instruction.active = false;
        

        if (mode == -1)
        {
            // Chapter indexes the music array from 1, so chapter 1 plays music[0].
            bgMusic.clip = music[chapter - 1];

            PlayerController.Instance.Active();

            if (chapter == 1 || chapter == 2)
            {
                CameraFlow.Instance.Active();
            }else if (chapter == 3)
            {
                CameraFlow.Instance.Active();
                CameraFlow.Instance.ActiveFollowCam();
            } 
            else if (chapter == 4)
            {
                CameraFlow.Instance.Active();
                CameraFlow.Instance.ActiveSideScroll();
                if (level >= 14)
                {
                    BGOutsideController.Instance.Active();
                }
            }

            BackGroudController.Instance.Spin();

        }
        if (mode == 0)
        {
            // The int overload excludes 2, so endless mode 0 plays clip 0 or 1.
            bgMusic.clip = music[UnityEngine.Random.Range(0,2)];
            PlayerController.Instance.Active();
            CameraFlow.Instance.Active();
            BackGroudController.Instance.Spin();
        }
        else if (mode == 1)
        {
            bgMusic.clip = music[2];
            PlayerController.Instance.Active();
            CameraFlow.Instance.Active();
            BackGroudController.Instance.Spin();
        }
        else if (mode == 2)
        {
            bgMusic.clip = music[UnityEngine.Random.Range(0, 2)];
            PlayerController.Instance.Active();
            BackGroudController.Instance.Spin();
        }

        bgMusic.Play();

        gameUI.gameObject.active = true;

        StartCoroutine(HideTitle());

        FBManager.Instance.LogGameSession();
    }

    /// <summary>
    /// Walks chapters 1 to 4 and levels 1 to 16, stopping each chapter at its first level whose
    /// unlock key is not 1, and counts saved stars. For example, if only levels 1 to 3 of chapter 1
    /// are unlocked, with 3, 2 and 0 stars, it returns 5. The loop variables shadow the chapter and
    /// level fields, which stay unchanged.
    /// </summary>
    public int GetTotalStar()
    {
        int amount = 0;
        for (int chapter = 1; chapter <= 4; chapter++)
        {
            for (int level = 1; level <= 16; level++)
            {
                if (PlayerPrefs.GetInt("Chapter" + chapter + "Level" + level, 0) == 1)
                {
                    for (int i = 0; i < 3; i++)
                    {

                        if (PlayerPrefs.GetInt("GetStar-" + chapter + "-" + level + "-" + i, 0) == 1)
                        {
                            amount++;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }

        return amount;
    }

    /// <summary>
    /// Same count as GetTotalStar, for a single chapter.
    /// </summary>
    public int GetTotalStar(int chapter)
    {
        int amount = 0;
        int _chapter = chapter;
        for (int l = 1; l <= 16; l++)
        {
            if (PlayerPrefs.GetInt("Chapter" + _chapter + "Level" + l, 0) == 1)
            {
                for (int i = 0; i < 3; i++)
                {

                    if (PlayerPrefs.GetInt("GetStar-" + _chapter + "-" + l + "-" + i, 0) == 1)
                    {
                        amount++;
                    }
                }
            }
            else
            {
                break;
            }
        }

        return amount;
    }

    /// <summary>
    /// Advances saved progress after a story win. The work starts from the saved Chapter and Level
    /// keys, not from the fields.
    /// </summary>
    public void LevelUp()
    {
        int currentChapter = PlayerPrefs.GetInt("Chapter", 1);
        int currentLevel = PlayerPrefs.GetInt("Level", 1);
        // Level 16 ends chapters 1, 2 and 4. It marks 1 and 2 finished and queues the next intro
        // (chapter 2, chapter 3, or the ending).
        if (currentLevel == 16)
        {
            if (currentChapter == 1 || currentChapter == 2 || currentChapter == 4)
            {
                if (currentChapter != 4) 
                {
                    
                    PlayerPrefs.SetInt("IsChapter" + currentChapter + "Finished", 1);
                }

                if (currentChapter == 1)
                {
                    introChapter2 = true;
                }
                else if (currentChapter == 2)
                {
                    introChapter3 = true;
                }
                else if (currentChapter == 4)
                {
                    introEnding = true;
                }

                // Moving on from chapter 1 or 2 needs the star total to reach the next chapter's
                // Requirement key. When that key is unset, the default of 1000 applies.
                if (currentChapter != 4)
                {
                    int totalStar = GetTotalStar();
                    if (totalStar >= PlayerPrefs.GetInt("Chapter" + (currentChapter + 1) + "Requirement", 1000))
                    {
                        isEnoughStar = true;
                        currentChapter++;
                        currentLevel = 1;
                        

                        // Chapters 3 and 4 also need their own Chapter3 or Chapter4 key. Without
                        // it, progress is parked at the previous chapter's last level (2-16 or
                        // 3-8).
                        if (currentChapter == 3 && PlayerPrefs.GetInt("Chapter3", 0) == 0)
                        {
                            currentChapter = 2;
                            currentLevel = 16;
                        }

                        if (currentChapter == 4 && PlayerPrefs.GetInt("Chapter4", 0) == 0)
                        {
                            currentChapter = 3;
                            currentLevel = 8;
                        }
                        PlayerPrefs.SetInt("IsEnoughStar", 1);
                    }
                    else
                    {
                        isEnoughStar = false;
                        PlayerPrefs.SetInt("IsEnoughStar", 0);
                    }
                }
                
            }            
        }

        // Level 8 is where chapter 3 ends. It unlocks chapter 3's endless mode, marks the chapter
        // finished and applies the same star check for chapter 4.
        if (currentLevel == 8 && currentChapter == 3)
        {
            PlayerPrefs.SetInt("GetNewMode", 1);
            PlayerPrefs.SetInt("ModeEndless" + currentChapter, 1);
            PlayerPrefs.SetInt("IsChapter" + currentChapter + "Finished", 1);
            introChapter4 = true;
            int totalStar = GetTotalStar();
            if (totalStar >= PlayerPrefs.GetInt("Chapter" + (currentChapter + 1) + "Requirement", 1000))
            {
                isEnoughStar = true; //levelup chap4
                currentChapter++;
                currentLevel = 1;

                if (currentChapter == 4 && PlayerPrefs.GetInt("Chapter4", 0) == 0)
                {
                    currentChapter = 3;
                    currentLevel = 8;
                }
                PlayerPrefs.SetInt("IsEnoughStar", 1);
            }
            else
            {
                isEnoughStar = false;
                PlayerPrefs.SetInt("IsEnoughStar", 0);
            }
        }else
        {
            // Runs whenever isEnoughStar is false, including after the level-16 branch above, and
            // advances one level. Reaching 2-9 queues the enemy intro and 4-14 queues the
            // laser-gun intro.
            if (!isEnoughStar)
            {
                currentLevel++;
                if (currentLevel == 9 && currentChapter == 2)
                {
                    introEnemy = true;
                }
                else if (currentLevel == 14 && currentChapter == 4)
                {
                    introLaserGun = true;
                }
            }
            
        }

        // Chapters other than 4 unlock their endless mode, once, when 20 or more stars are saved
        // in that chapter.
        if (currentChapter != 4)
        {
            if (PlayerPrefs.GetInt("ModeEndless" + currentChapter, 0) == 0)
            {
                if (GetTotalStar(currentChapter) >= 20)
                {
                    MessageDialog.Instance.ShowMessage("You've unlocked a <size=50>new endless mode\n<size=35>Try it out now!");
                    PlayerPrefs.SetInt("GetNewMode", 1);
                    PlayerPrefs.SetInt("ModeEndless" + currentChapter, 1);
                }
            }
        }

        // Saves the new position and marks it unlocked. That unlock key is what GetTotalStar
        // walks.
        PlayerPrefs.SetInt("Chapter", currentChapter);
        PlayerPrefs.SetInt("Level", currentLevel);
        PlayerPrefs.SetInt("Chapter" + currentChapter + "Level" + currentLevel, 1);
    }

    public static int ROUND_TIL_AD = 0;

    /// <summary>
    /// Same debounce and interstitial count as RetryClick, but with no energy cost. Retry then
    /// loads the Chapter and Level that LevelUp already saved.
    /// </summary>
    public void NextLevel()
    {
        if (click)
        {
            return;
        }

        getReward = true;

        click = true;

        ROUND_TIL_AD++;

        if (PlayerPrefs.GetInt("Ads", 0) == 0)
        {
            int currentPhase = PlayerPrefs.GetInt("CurrentPhase", 1);
            Debug.Log("ROUND: " + ROUND_TIL_AD + "    " + PlayerPrefs.GetInt("InterstitialAdCount" + currentPhase, 100));
            if (ROUND_TIL_AD > PlayerPrefs.GetInt("InterstitialAdCount" + currentPhase, 100))
            {
                Debug.Log("SHOW VIDEO AD");
                Support.Instance.ShowInterstitialAd();
                ROUND_TIL_AD = 0;
            }
        }

        PlayerPrefs.SetInt("RetryTime", 0);
        black.gameObject.active = true;
        FadeOutBlack(0f);
        FadeInBlack(0.2f);

        SFXPlayer.Instance.PlaySFX(reloadSFX, 0.8f);

        Invoke("Retry", 0.2f);
    }

    /// <summary>
    /// Fades the title's images over 0.2 s and grows titleUI by 0.2 per frame until its scale
    /// reaches 10 (45 frames from 1), then hides it. The spike row then rises 0.05 per frame until
    /// it reaches local y 0.
    /// </summary>
    private IEnumerator HideTitle()
    {
        Transform title = titleUI.GetChild(0);
        int length = title.GetChildCount();
        for (int i = 0; i < length; i++)
        {
            Image img = title.GetChild(i).GetComponent<Image>();
            img.CrossFadeAlpha(0, 0.2f, true);
        }

        while (titleUI.localScale.x < 10)
        {
            titleUI.localScale += new Vector3(0.2f, 0.2f);
            yield return null;
        }
        titleUI.gameObject.active = false;


        while (spike.localPosition.y < 0)
        {
            spike.localPosition += new Vector3(0, 0.05f);
            yield return null;
        }
    }

    /// <summary>
    /// Skips everything while time is frozen, so input cannot reach the game while paused or in the
    /// tutorial. Escape pauses unless the result screen is up. The first Fire1 press starts the
    /// game.
    /// </summary>
    private void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        if(Input.GetKeyDown("escape") && !resultUI.gameObject.active)
        {
            PauseClick();
        }

        if (isActivated == true)
        {
            return;
        }

        if (Input.GetButtonDown("Fire1"))
        {
            isActivated = true;
            ActiveGame();
        }


    }

    /// <summary>
    /// Forces the white overlay clear, then fades it to opaque over 0.77 s.
    /// </summary>
    public void ActiveWhite()
    {
        white.gameObject.active = true;
        white.CrossFadeAlpha(0, 0f,true);
        white.CrossFadeAlpha(1, 0.77f, true);
    }

    /// <summary>
    /// Fades the white overlay out over 1 s and disables it once the fade has finished.
    /// </summary>
    public void DeactiveWhite()
    {
        white.CrossFadeAlpha(0, 1f, true);
        Invoke("DeactiveWhite2", 1f);
    }

    private void DeactiveWhite2()
    {
        white.gameObject.active = false;
    }

    /// <summary>
    /// Moves the score to the top at 80% opacity and swaps the inside backdrop for the outside one.
    /// </summary>
    public void SetOutSide()
    {
        text_score.transform.localPosition = new Vector3(0, 485);
        text_score.color = new Color( 1, 1, 1, 0.8f);
        bgInSide.active = false;
        bgOutSide.active = true;
    }

    /// <summary>
    /// Ends chapter 3's zoomed view and switches to side scrolling. It hides children 1 and 2 of
    /// the horizontal wall and puts the camera and player into side-scroll mode.
    /// </summary>
    public void ActiveSideScroll_Chapter3()
    {
        zoomOut = false;
        StartCoroutine(ActiveSideScroll());
        horizontalWall.transform.GetChild(1).gameObject.active = false;
        horizontalWall.transform.GetChild(2).gameObject.active = false;
        CameraFlow.Instance.Active();
        CameraFlow.Instance.ActiveSideScroll();
        PlayerController.Instance.SetSideScroll();
    }

    public void CageExplode()
    {
        StartCoroutine(CageExplodeFX());
    }

    /// <summary>
    /// Halves the music, shakes the camera and fades white in over 2 s. It then plays the second
    /// blast, resets the camera, fades white out and swaps the caged map for the open level-8 map,
    /// restoring the volume 1 s later.
    /// </summary>
    IEnumerator CageExplodeFX()
    {
        bgMusic.volume = bgMusic.volume / 2;
        CameraShake.Instance.Shake(0.5f,5);
        SFXPlayer.Instance.PlaySFX(explodeSFX,1);
        white.gameObject.active = true;
        white.CrossFadeAlpha(0, 0f,false);
        white.CrossFadeAlpha(1, 2f,false);
        yield return new WaitForSeconds(2);
        SFXPlayer.Instance.PlaySFX(explodeSFX2, 1);
        CameraFlow.Instance.DeactiveFollowCam();
        CameraFlow.Instance.ResetPosition();
        white.CrossFadeAlpha(0, 2f, false);
        cageLevel8.active = false;
        level8Chapter3Map.active = true;
        yield return new WaitForSeconds(1);
        bgMusic.volume = bgMusic.volume * 2;
    }

    public bool isZoomOut()
    {
        return zoomOut;
    }

    public void setZoomOutSpike(bool active)
    {
        zoomOut_SpikeActive = active;
    }

    public void CameraZoomOut()
    {
        StartCoroutine(ZoomOut());
    }

    public void IncreaseLight()
    {
        StartCoroutine(Increase());
    }

    /// <summary>
    /// Widens light1's range by 0.1 per frame up to 16.
    /// </summary>
    private IEnumerator Increase()
    {
        while (light1.range < 16)
        {
            light1.range += 0.1f;
            yield return null;
        }
    }

    public void DecreaseLight()
    {
        StartCoroutine(Decrease());
    }

    /// <summary>
    /// Narrows light1's range by 0.2 per frame until it drops to 2.5 or below, then sets it to 5.2.
    /// </summary>
    private IEnumerator Decrease()
    {
        while (light1.range > 2.5f)
        {
            light1.range -= 0.2f;
            yield return null;
        }
        light1.range = 5.2f;
    }

    /// <summary>
    /// Over 2 s, grows the orthographic size 0.05 per frame (capped at 10) and eases the camera
    /// holder 10 units up. Chapter 4 instead moves it 5 units right at the same height and hides
    /// the horizontal wall. The size is then pinned at 10 and the effects are doubled in scale.
    /// </summary>
    private IEnumerator ZoomOut()
    {
        zoomOut = true;
        BlockGenerator.Instance.SetDelta(5);
        Vector3 to = new Vector3(camHolder.localPosition.x, camHolder.localPosition.y + 10, 0);

        if (chapter == 4)
        {
            horizontalWall.active = false;
            to.y -= 10;
            to.x += 5;
        }

        float timer = 2f;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            mainCam.orthographicSize += 0.05f;
            mainCam.orthographicSize = Mathf.Min(mainCam.orthographicSize, 10f);
            upperCollider.localPosition = Vector3.Lerp(upperCollider.localPosition, new Vector3(0, 11.94f), 0.05f);
            camHolder.localPosition = Vector3.Lerp(camHolder.localPosition, to, 0.05f);
            text_score.transform.localScale = Vector3.Lerp(text_score.transform.localScale, new Vector3(0.5f, 0.5f, 1), 0.5f);
            text_score.transform.localPosition = Vector3.Lerp(text_score.transform.localPosition, new Vector3(0, 34), 0.5f);
            yield return null;
        }
        mainCam.orthographicSize = 10;

        blowPS[0].transform.localScale = fireWorkPS.transform.localScale = blowPS[2].transform.localScale = blowPS[1].transform.localScale = Vector3.one * 2;
        
    }

    public void CameraZoomIn()
    {
        StartCoroutine(ZoomIn());
    }

    /// <summary>
    /// Reverse of ZoomOut over 2 s: the size shrinks toward 5 and the collider and score text
    /// return. The holder eases to the player's height, except in chapter 4, which only restores
    /// the wall. Then delta 0, effects at scale 1 and zoomOut cleared.
    /// </summary>
    private IEnumerator ZoomIn()
    {
        Vector3 to = PlayerController.Instance.transform.position;
        to.z = 0;
        to.x = camHolder.localPosition.x;
        if (chapter == 4)
        {
            horizontalWall.active = true;
            to.y += 2.5f;
        }
        BlockGenerator.Instance.SetDelta(0);
        float timer = 2;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            mainCam.orthographicSize -= 0.05f;
            mainCam.orthographicSize = Mathf.Max(mainCam.orthographicSize, 5f);
            upperCollider.localPosition = Vector3.Lerp(upperCollider.localPosition, new Vector3(0, 7.46f), 0.05f);
            if (chapter != 4)
            camHolder.localPosition = Vector3.Lerp(camHolder.localPosition, to, 0.05f);
            text_score.transform.localScale = Vector3.Lerp(text_score.transform.localScale, new Vector3(1, 1, 1), 0.7f);
            text_score.transform.localPosition = Vector3.Lerp(text_score.transform.localPosition, new Vector3(0, 67), 0.7f);
            yield return null;
        }

        blowPS[0].transform.localScale = fireWorkPS.transform.localScale = blowPS[2].transform.localScale = blowPS[1].transform.localScale = Vector3.one*1;

        mainCam.orthographicSize = 5;
        zoomOut = false;
    }

    /// <summary>
    /// Instant version of ZoomIn. It differs in one way: the score text goes to local y 485 rather
    /// than 67.
    /// </summary>
    public void ToDefaultCam()
    {
        Vector3 to = PlayerController.Instance.transform.position;
        to.z = 0;
        to.x = camHolder.localPosition.x;
        if (chapter == 4)
        {
            horizontalWall.active = true;
            to.y += 2.5f;
        }
        BlockGenerator.Instance.SetDelta(0);
        blowPS[0].transform.localScale = fireWorkPS.transform.localScale = blowPS[2].transform.localScale = blowPS[1].transform.localScale = Vector3.one * 1;
        mainCam.orthographicSize = 5;
        upperCollider.localPosition = new Vector3(0, 7.46f);
        if(chapter != 4)
            camHolder.localPosition = to;
        text_score.transform.localScale = new Vector3(1, 1, 1);
        text_score.transform.localPosition = new Vector3(0, 485);
        zoomOut = false;
    }
}
