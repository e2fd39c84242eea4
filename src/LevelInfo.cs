/*
 * Fills a level info panel with a title, best score, price text and star sprites for one of three
 * kinds of entry, and starts the shown entry when Play is pressed. Active(chapter, level) handles
 * story levels when chapter is nonzero and endless modes when chapter is 0. Active(string) handles
 * minigames and stores -1 as the chapter. Play branches on that stored chapter, so one Active call
 * must come before Play.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelInfo : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI title;
    [SerializeField]
    private TextMeshProUGUI amount;
    [SerializeField]
    private TextMeshProUGUI best;
    [SerializeField]
    private Sprite goldenStarSpr;
    [SerializeField]
    private Sprite noneStarSpr;
    [SerializeField]
    private Image[] stars;
    private int currentChapter, currentLevel;
    private string currentMiniGame = string.Empty;

    // Start is called before the first frame update
    void Start()
    {
        
    }
    public void Active(int chapter, int level)
    {
        currentChapter = chapter;
        currentLevel = level;
        if (chapter != 0)
        {
            title.text = "<size=70>Chapter " + chapter + "\n<size=40>Level " + level;
            gameObject.active = true;
            SetStar(chapter, level);
            stars[0].transform.parent.gameObject.active = true;
            amount.text = "-1<sprite=4>";
            best.text = string.Empty;
        }
        else
        {
            // level indexes this array directly, so endless entries run from 0 to 2. The best
            // score is read from "BestEndless" plus the same index.
            string[] endlessName = new string[3]
                    {
                        "Inferno",
                        "Dark Rain",
                        "Caged"
                    };
            title.text = "<size=70>" + endlessName[level];
            best.text = "<size=35>Best: " + PlayerPrefs.GetInt("BestEndless" + level, 0);
            gameObject.active = true;
            stars[0].transform.parent.gameObject.active = false;
            amount.text = "-1<sprite=4>";
        }

    }
    public void Active(string miniGameName)
    {
        currentChapter = -1;
        currentMiniGame = miniGameName;
        title.text = "\n<size=35>Minigame\n<size=90>" + miniGameName;
        best.text = string.Empty;
        gameObject.active = true;
        stars[0].transform.parent.gameObject.active = false;
        amount.text = "Play";
    }
    public void Play()
    {
        if (currentChapter > 0)
        {
            MenuController.Instance.LoadLevel(currentChapter, currentLevel);
            // Energy is read after the load request. At zero or below, the panel plays its "Close"
            // trigger.
            if (EnergyManager.Instance.GetEnergy() <= 0)
                GetComponent<Animator>().SetTrigger("Close");
        }
        else if (currentChapter == -1)
        {
            MenuController.Instance.LoadMiniGame(currentMiniGame);
            if (EnergyManager.Instance.GetEnergy() <= 0)
                GetComponent<Animator>().SetTrigger("Close");
        }
        else
        {
            // Reached when the stored chapter is 0 or below but not -1. currentLevel is not
            // passed, so the endless load does not depend on which endless entry was shown.
            PlayEndless();
            if (EnergyManager.Instance.GetEnergy() <= 0)
                GetComponent<Animator>().SetTrigger("Close");
        }
    }
    public void PlayEndless()
    {
        MenuController.Instance.LoadEndless();
    }
    private void Deactive()
    {
        gameObject.active = false;
    }

    /// <summary>
    /// Clears all three star images, then fills golden sprites from the left for each earned star.
    /// So earned stars 0 and 2 light images 0 and 1, not 0 and 2.
    /// </summary>
    private void SetStar(int chapter, int level)
    {
        int amountGoldenStar = 0;
        for (int i = 0; i < 3; i++)
        {
            stars[i].sprite = noneStarSpr;
        }

        for (int i = 0; i < 3; i++)
        {
            if (PlayerPrefs.GetInt("GetStar-" + chapter + "-" + level + "-" + i, 0) == 1)
            {
                stars[amountGoldenStar].sprite = goldenStarSpr;
                amountGoldenStar++;
            }
        }
    }
}
