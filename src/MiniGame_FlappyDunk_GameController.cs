/*
 * Runs one Flappy Dunk round using a few boolean flags as its whole state. A tap in Update or the
 * start button begins the round and starts the player and camera. UpdateScore counts points and
 * saves a new best at once. CollectConcrate marks a heart reward that GameOver then offers on the
 * result screen. A rewarded ad can clear the game-over state through OnContinue, and every scene
 * change goes through LoadScene's fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Runs the Flappy Dunk round: start, score and best, the heart reward, result screen, continuing
/// after a rewarded ad, pause and leaving.
/// </summary>
public class MiniGame_FlappyDunk_GameController : MonoBehaviour
{
    public static MiniGame_FlappyDunk_GameController Instance { get; set; }

    [SerializeField]
    private GameObject pauseUI, resultUI, gameUI, startBtn, rewardUI;
    [SerializeField]
    private TextMeshProUGUI scoreText, bestText;
    [SerializeField]
    private Image loadingBG;
    /// <summary>
    /// isStarted and isGameOver make start and game over happen once each; isCollected holds an
    /// unclaimed heart; isLoading blocks a second scene load.
    /// </summary>
    private bool isStarted, isGameOver, isCollected, isLoading;
    private int score, best;

    private void Start()
    {
        Instance = this;
        Support.Instance.HideBanner();
        // The best score lives in PlayerPrefs and is 0 on first play.
        best = PlayerPrefs.GetInt("MiniGameFlappyDunk_BestScore", 0);
        bestText.text = "best: " + best;
        // Fades the black cover out over 0.6 seconds, with the time scale ignored.
        loadingBG.CrossFadeAlpha(0, 0.6f, true);
    }
    private void Update()
    {
        // The first tap starts the round, as the start button does.
        if (!isStarted && Input.GetButtonDown("Fire1")) ActiveGame();
    }
    public void ActiveGame()
    {
        // Guards against a tap and the button both starting the round.
        if (isStarted) return;
        isStarted = true;
        startBtn.SetActive(false);
        MiniGame_FlappyDunk_PlayerController.Instance.Active();
        MiniGame_FlappyDunk_CameraFlow.Instance.Active();
    }
    public void UpdateScore()
    {
        score++;
        scoreText.text = score + string.Empty;
        // With best 5, reaching 5 saves nothing; reaching 6 saves 6, and every later point saves
        // again.
        if (score <= best) return;
        best = score;
        bestText.text = "new Best";
        PlayerPrefs.SetInt("MiniGameFlappyDunk_BestScore", best);
    }
    public void CollectConcrate()
    {
        isCollected = true;
    }
    public void GameOver()
    {
        if (isGameOver) return;
        isGameOver = true;
        resultUI.SetActive(true);
        gameUI.SetActive(false);
        // The claim screen shows only if a heart was collected this round.
        rewardUI.SetActive(isCollected);
    }
    public void ClaimConcrate()
    {
        if (!isCollected) return;
        // The flag is cleared before paying, so a second claim adds nothing; a stored 3 becomes 5.
        isCollected = false;
        rewardUI.SetActive(false);
        PlayerPrefs.SetInt("MiniGameRewardEnergy", PlayerPrefs.GetInt("MiniGameRewardEnergy", 0) + 2);
    }
    public void ContinueClick()
    {
        if (!Support.Instance.IsRewardedAdInit())
        {
            MessageDialog.Instance.ShowMessage("<size=40>You need some Wifi to continue playing");
            return;
        }
        // Support calls OnContinue when the reward is granted.
        Support.Instance.ShowRewardedAd("CONTINUE_MINIGAME_FLAPPYDUNK");
    }
    public void OnContinue()
    {
        // Clearing isGameOver lets a later GameOver show the result screen again.
        isGameOver = false;
        resultUI.SetActive(false);
        gameUI.SetActive(true);
        MiniGame_FlappyDunk_PlayerController.Instance.Resurect();
    }
    public void PauseClick()
    {
        pauseUI.SetActive(true);
        Time.timeScale = 0;
    }
    public void UnpauseClick()
    {
        pauseUI.SetActive(false);
        Time.timeScale = 1;
    }
    public void RetryClick()
    {
        LoadScene("MiniGame_FlappyDunk");
    }
    public void Home()
    {
        LoadScene("Menu");
    }
    public void LoadScene(string scene)
    {
        if (isLoading) return;
        isLoading = true;
        // The time scale is reset because WaitForSeconds in Load counts scaled time and would
        // never finish while paused.
        Time.timeScale = 1;
        StartCoroutine(Load(scene));
    }
    private IEnumerator Load(string scene)
    {
        // Fades to black before the next scene loads.
        loadingBG.CrossFadeAlpha(1, 0.5f, true);
        // Matches the 0.5 second fade so the load starts once the screen is black.
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(scene);
    }
}
