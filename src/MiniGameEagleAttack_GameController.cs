/*
 * Controls one round of the eagle-attack minigame: the startup fade, start, score and best
 * tracking, pause, game over, the rewarded continue, and scene changes through a fade and an async
 * load. ActiveGame sets isStarted, which the eagle generator and launcher poll before they begin.
 * GameOver disables the launcher and shows the results. OnContinue re-enables the launcher and
 * clears all eagles. The click flag blocks repeated button presses until GameOver, a failed
 * continue or OnContinue resets it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MiniGameEagleAttack_GameController : MonoBehaviour
{
    public static MiniGameEagleAttack_GameController Instance { get; set; }

    [SerializeField]
    private Transform birdNest, birdGroup;
    [SerializeField]
    private GameObject pauseUI, resultUI, gameUI, buttonPanel, startBtn, rewardUI;
    [SerializeField]
    private AudioSource bgMusic;
    [SerializeField]
    private AudioClip hideSFX, birdFlySFX;

    private bool isStarted, isGameOver;
    private int score, best;
    [SerializeField]
    private TextMeshProUGUI scoreText, bestText, bestResultText;
    [SerializeField]
    private Image flash;
    [SerializeField]
    private Transform loadingBG;
    /// <summary>
    /// Guards Home, Retry and Continue against double taps; it stays true after Home or Retry
    /// because the scene is replaced.
    /// </summary>
    private bool click;
    private float currentVolume;
    private bool isPaused;
    /// <summary>
    /// Static so the count survives scene loads; when the "Ads" flag is 0, every fifth Home or
    /// Retry shows an interstitial and resets the count.
    /// </summary>
    private static int ROUND_TIL_AD = 0;
    /// <summary>
    /// Set by CollectConcrate during play; GameOver shows rewardUI only while it is still true.
    /// </summary>
    private bool isCollected;
    private void Start()
    {
        Instance = this;
        // The loading cover starts visible, fades out over 0.6 s through FadeBlack, then is
        // deactivated.
        loadingBG.gameObject.SetActive(true);
        Invoke("FadeBlack", 0.1f);
        Support.Instance.HideBanner();
        
        Application.targetFrameRate = 60;        

        best = PlayerPrefs.GetInt("MiniGameEagleAttack_BestScore", 0);
        UpdateBest(best);
    }
    private void FadeOutBlack(float time)
    {
        loadingBG.GetComponent<Image>().CrossFadeAlpha(0, time, true);
        for (int i = 0, l = loadingBG.childCount; i < l; i++)
        {
            loadingBG.GetChild(i).GetComponent<Image>().CrossFadeAlpha(0, time, true);
        }
    }
    private void FadeInBlack(float time)
    {
        loadingBG.GetComponent<Image>().CrossFadeAlpha(1f, time, true);
        for (int i = 0, l = loadingBG.childCount; i < l; i++)
        {
            loadingBG.GetChild(i).GetComponent<Image>().CrossFadeAlpha(1f, time, true);
        }
    }

    private void FadeBlack()
    {
        FadeOutBlack(0.6f);
        Invoke("DeactiveBlack", 0.6f);
    }
    private void DeactiveBlack()
    {
        loadingBG.gameObject.SetActive(false);
    }
    public void LoadScene(string scene)
    {
        Time.timeScale = 1;
        loadingBG.gameObject.SetActive(true);
        // Snaps the cover to transparent first, so the 0.5 s fade-in always starts from zero
        // alpha.
        FadeOutBlack(0);
        FadeInBlack(0.5f);
        StartCoroutine(Load(scene));
    }
    private IEnumerator Load(string scene)
    {
        yield return new WaitForSeconds(0.5f);
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);
        // Activation is held until loading reaches 0.9, where Unity's async load waits for
        // allowSceneActivation, and until at least 0.5 s has passed in the loops.
        async.allowSceneActivation = false;
        float timer = 0;
        while (async.progress < 0.9f)
        {           
            timer += Time.deltaTime;
            yield return null;
        }
        while (timer < 0.5f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        async.allowSceneActivation = true;
    }
    public void Home()
    {
        if (click) return;
        click = true;

        ROUND_TIL_AD++;
        if (PlayerPrefs.GetInt("Ads", 0) == 0 && ROUND_TIL_AD > 4)
        {
            Debug.Log("SHOW VIDEO AD");
            Support.Instance.ShowInterstitialAd();
            ROUND_TIL_AD = 0;
        }
        LoadScene("Menu");
    }
    /// <summary>
    /// Stores whatever value is passed, so UpdateScore calls it only once score has reached best.
    /// </summary>
    public void UpdateBest(int best)
    {
        if (best == 0)
        {
            bestText.text = string.Empty;
        }
        else if (this.best <= score)
        {
            // During play, this branch runs once score catches up; stored best 12 and score 12
            // shows "new Best". At Start, score is 0, so a nonzero stored best takes the else
            // branch.
            this.best = best;

            bestText.text = "new Best";
        }
        else
        {
            this.best = best;
            // "<size=60>" is a TextMesh Pro rich-text tag that enlarges the number.
            bestText.text = "best: <size=60>" + best;
        }
        this.bestResultText.text = "best: <size=60>" + best;
        // Saves on every call, including the Start call that only reloads the stored value.
        PlayerPrefs.SetInt("MiniGameEagleAttack_BestScore", this.best);
    }
    public void UpdateScore()
    {
        score++;
        scoreText.text = score + string.Empty;
        if (score >= best) UpdateBest(score);

        StartCoroutine(ScorePopUp());
    }
    /// <summary>
    /// Grows the score text by 0.05 per frame for 0.1 s, shrinks it for 0.1 s, then snaps it to
    /// scale 1, so overlapping pops still end at normal size.
    /// </summary>
    private IEnumerator ScorePopUp()
    {
        float timer = 0.1f;
        Transform t = scoreText.transform;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            t.localScale += new Vector3(0.05f, 0.05f);
            yield return null;
        }
        timer = 0.1f;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            t.localScale -= new Vector3(0.05f, 0.05f);
            yield return null;
        }
        t.localScale = Vector3.one;
    }
    private IEnumerator HideNest()
    {
        birdGroup.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        buttonPanel.SetActive(true);
        SFXPlayer.Instance.PlaySFX(birdFlySFX, 1f);
        yield return new WaitForSeconds(0.3f);
        birdNest.GetComponent<Animator>().Play("bird_hide_ani");
        SFXPlayer.Instance.PlaySFX(hideSFX, 1f);
        // Slides the nest down 0.05 units per frame until its local y is at or below -5, then
        // hides the nest and birds.
        while (birdNest.localPosition.y > -5)
        {
            birdNest.localPosition -= new Vector3(0, 0.05f);
            yield return null;
        }
        birdGroup.gameObject.SetActive(false);
        birdNest.gameObject.SetActive(false);
    }

    public bool IsGameStarted()
    {
        return isStarted;
    }
    public void ActiveGame()
    {
        // Only the first call starts the round; later calls return at once.
        if (isStarted) return;
        isStarted = true;
        bgMusic.Play();
        StartCoroutine(HideNest());
        startBtn.SetActive(false);
    }
    public void RetryClick()
    {
        if (click) return;

        click = true;

        ROUND_TIL_AD++;
        if (PlayerPrefs.GetInt("Ads", 0) == 0 && ROUND_TIL_AD > 4)
        {
            Debug.Log("SHOW VIDEO AD");
            Support.Instance.ShowInterstitialAd();
            ROUND_TIL_AD = 0;
        }
        // Retry reloads the "MiniGame_TheDefender" scene; ContinueClick uses the same name as the
        // rewarded-ad tag.
        LoadScene("MiniGame_TheDefender");
    }
    public void GameOver()
    {
        if (isGameOver) return;
        isGameOver = true;
        click = false;
        resultUI.SetActive(true);
        gameUI.SetActive(false);
        MiniGameEagleAttack_Launcher.Instance.SetActive(false);
        if (isCollected)
        {
            rewardUI.SetActive(true);
        }
    }
    public void ContinueClick()
    {
        if (click) return;

        click = true;

        // Without an initialised rewarded ad, click is released so the player can try again.
        if (!Support.Instance.IsRewardedAdInit())
        {
            MessageDialog.Instance.ShowMessage("<size=40>You need some Wifi to continue playing");
            click = false;
            return;
        }

        // Support calls OnContinue when the reward is granted.
        Support.Instance.ShowRewardedAd("CONTINUE_MINIGAME_THEDEFENDER");
    }
    public void OnContinue()
    {
        // Clearing click and isGameOver lets buttons work and lets a later GameOver run again;
        // AllDead removes every eagle before play resumes.
        click = false;
        isGameOver = false;
        MiniGameEagleAttack_Launcher.Instance.SetActive(true);
        MiniGameEagleAttack_EagleGenerator.Instance.AllDead();
        resultUI.SetActive(false);
        gameUI.SetActive(true);
    }

    public void Share()
    {
        Support.Instance.Share();
    }

    public void PauseClick()
    {
        // Saves the current volume so UnpauseClick can restore it after the duck to 0.05.
        currentVolume = bgMusic.volume;
        bgMusic.volume = 0.05f;
        pauseUI.gameObject.SetActive(true);
        Time.timeScale = 0;

        isPaused = true;
    }
    public void UnpauseClick()
    {
        // isPaused makes unpause do nothing unless a pause happened first.
        if (!isPaused) return;
        isPaused = false;

        bgMusic.volume = currentVolume;
        Time.timeScale = 1;
        if (pauseUI.gameObject.activeSelf)
        {
            pauseUI.gameObject.SetActive(false);
        }
    }
    public void CollectConcrate()
    {
        isCollected = true;
    }

    public void ClaimConcrate()
    {
        isCollected = false;
        // Adds 2 to the stored MiniGameRewardEnergy count (3 becomes 5), then flashes the screen.
        PlayerPrefs.SetInt("MiniGameRewardEnergy", PlayerPrefs.GetInt("MiniGameRewardEnergy", 0) + 2);
        StartCoroutine(Flashing());
    }

    private IEnumerator Flashing()
    {
        flash.gameObject.SetActive(true);
        // Alpha is set to 0 at once and a frame passes before the 0.05 s fade-in, so the flash
        // starts from transparent.
        flash.CrossFadeAlpha(0, 0, true);
        yield return null;
        flash.CrossFadeAlpha(1, 0.05f, true);
        yield return new WaitForSeconds(0.1f);
        flash.CrossFadeAlpha(0, 0.05f, true);
        yield return new WaitForSeconds(0.05f);
        flash.gameObject.SetActive(false);
    }
}
