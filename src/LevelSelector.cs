/*
 * Drives a four-page chapter selector whose pages are children of one container that slides
 * horizontally, with one background image per page cross-faded in step. Level buttons are unlocked
 * and starred from PlayerPrefs flags on every enable and after any unlock. Moving to a page checks
 * the cached star total against that chapter's requirement and, for chapters 3 and 4, a purchase
 * flag. Page changes come from ToChapter, called directly or from a touch swipe in Update, and are
 * blocked by canChange until the slide coroutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelSelector : MonoBehaviour
{
    public static LevelSelector Instance { get; set; }
    [SerializeField]
    private Image[] backGrounds;
    [SerializeField]
    private Transform container, messagePanel, purchasePanelC3, purchasePanelC4;
    [SerializeField]
    private Sprite goldenStar;
    /// <summary>
    /// Stars needed per chapter, indexed by page 0 to 3. ToChapter reads it at currentPage, so it
    /// needs four entries.
    /// </summary>
    [SerializeField]
    private int[] chapterRequirement;
    private int currentPage;
    private int totalStar;
    /// <summary>
    /// Cleared when a page change starts and set again only when ToPos reaches its target, so
    /// ToChapter calls during a slide return at once.
    /// </summary>
    private bool canChange = true;
    [SerializeField]
    private AudioClip swipeSFX;
    private Vector3 touchBegin, touchEnd;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
    }
    public void InitRequirement()
    {
        for (int i = 0; i < chapterRequirement.Length; i++)
        {
            PlayerPrefs.SetInt("Chapter" + (i + 1) + "Requirement", chapterRequirement[i]);
        }
    }
    private void Deactive()
    {
        gameObject.active = false;
    }
    public void Close()
    {
        GetComponent<Animator>().SetTrigger("Close");
        StartCoroutine(HidePurchasePanel());
        StartCoroutine(HideMessage());
    }
    private void OnEnable()
    {
        Init();
        // The saved chapter is 1-based, so chapter 2 selects page 1 and its background.
        int chapter = PlayerPrefs.GetInt("Chapter", 1);
        for (int i = 0; i < 4; i++)
        {
            backGrounds[i].CrossFadeAlpha(0.0f, 0.0f, true);
        }
        backGrounds[chapter - 1].CrossFadeAlpha(1.0f, 0.0f, true);
        if (currentPage != chapter - 1)
        {
            StartCoroutine(ToPos(chapter - 1));
            currentPage = chapter - 1;
        }
        totalStar = MenuController.Instance.GetTotalStar();
        purchasePanelC3.gameObject.active = purchasePanelC4.gameObject.active = false;
        messagePanel.gameObject.active = false;
    }
    private void Init()
    {
        if (PlayerPrefs.GetInt("Chapter3", 0) == 1 || PlayerPrefs.GetInt("Chapter4", 0) == 1)
        {
            purchasePanelC3.GetChild(1).GetChild(1).gameObject.active = false;
            purchasePanelC4.GetChild(1).GetChild(1).gameObject.active = false;
        }
        int amountGoldenStar = 0;
        for (int i = 0; i < 4; i++)
        {
            Transform chapter = container.GetChild(i);
            int chapterIdx = i + 1;
            int levelIdx = 0;
            for (int j = 0; j < chapter.GetChildCount(); j++)
            {
                levelIdx = j + 1;
                // A level is open when its "Chapter{c}Level{l}" flag is 1. Then child 3, the star
                // row, is shown and child 2 is hidden; otherwise it is the reverse.
                if (PlayerPrefs.GetInt("Chapter" + chapterIdx + "Level" + levelIdx, 0) == 1)
                {
                    chapter.GetChild(j).GetChild(3).gameObject.active = true;

                    chapter.GetChild(j).GetChild(2).gameObject.active = false;
                    Transform stars = chapter.GetChild(j).GetChild(3);
                    amountGoldenStar = 0;
                    for (int k = 0; k < 3; k++)
                    {
                        if (PlayerPrefs.GetInt("GetStar-" + chapterIdx + "-" + levelIdx + "-" + k, 0) == 1)
                        {
                            // Earned stars fill star-row children in the order 1, 2, then 0. With
                            // all three earned, the first goes to child 1, the second to child 2
                            // and the third to child 0.
                            if (amountGoldenStar == 2)
                                stars.GetChild(0).GetComponent<Image>().sprite = goldenStar;
                            else
                                stars.GetChild(amountGoldenStar + 1).GetComponent<Image>().sprite = goldenStar;
                            amountGoldenStar++;
                        }
                    }
                }
                else
                {
                    chapter.GetChild(j).GetChild(3).gameObject.active = false;
                    chapter.GetChild(j).GetChild(2).gameObject.active = true;
                }
            }
        }
    }
    public void ToChapter(int dir)
    {
        if (!canChange)
            return;
        canChange = false;
        // The page moves by dir and is clamped to 0..3. The swipe sound plays only when no
        // clamping was needed, so dir +1 on page 3 stays on page 3 silently.
        currentPage += dir;
        if (currentPage > 3)
            currentPage = 3;
        else if (currentPage < 0)
            currentPage = 0;
        else
            SFXPlayer.Instance.PlaySFX(swipeSFX, 0.7f);
        StartCoroutine(ToPos(currentPage));
        for (int i = 0; i < 4; i++)
        {
            if (i != currentPage)
            {
                backGrounds[i].CrossFadeAlpha(0.0f, 0.5f, true);
            }
            else
            {
                backGrounds[i].CrossFadeAlpha(1.0f, 0.5f, true);
            }
        }
        if (totalStar < chapterRequirement[currentPage])
        {
            // The message shows the deficit: a requirement of 30 with 12 stars reads "You only
            // need 18".
            string s = "You only need " + (chapterRequirement[currentPage] - totalStar) + "<sprite=3> more to play this mode";
            StartCoroutine(HidePurchasePanel());
            StartCoroutine(ShowMessage(s));
        }
        else
        {
            // Pages 2 and 3 are chapters 3 and 4, which also need their purchase flag before the
            // unlock check below.
            if (currentPage == 2 && PlayerPrefs.GetInt("Chapter3", 0) == 0)
            {
                purchasePanelC3.gameObject.active = true;
            }
            else if (currentPage == 3 && PlayerPrefs.GetInt("Chapter4", 0) == 0)
            {
                purchasePanelC4.gameObject.active = true;
            }
            else
            {
                StartCoroutine(HidePurchasePanel());
                // Here currentPage equals the previous chapter's 1-based number. On page 2 this
                // checks that chapter 2 is finished, opens chapter 3 level 1, then redraws the
                // buttons.
                if (PlayerPrefs.GetInt("IsChapter" + currentPage + "Finished", 0) == 1 && PlayerPrefs.GetInt("Chapter" + (currentPage + 1) + "Level1", 0) == 0)//Yo, mở chapter tiếp theo niè
                {
                    PlayerPrefs.SetInt("Chapter" + (currentPage + 1) + "Level1", 1);
                    Init();
                }
            }
            StartCoroutine(HideMessage());
        }
    }
    private IEnumerator HidePurchasePanel()
    {
        if (purchasePanelC4.gameObject.active)
            purchasePanelC4.GetComponent<Animator>().SetTrigger("Close");
        if (purchasePanelC3.gameObject.active)
            purchasePanelC3.GetComponent<Animator>().SetTrigger("Close");
        yield return new WaitForSeconds(0.2f);
        if (purchasePanelC4.gameObject.active)
            purchasePanelC4.gameObject.active = false;
        if (purchasePanelC3.gameObject.active)
            purchasePanelC3.gameObject.active = false;
    }
    private IEnumerator ShowMessage(string mess)
    {
        messagePanel.gameObject.active = true;
        Image panel = messagePanel.GetChild(0).GetComponent<Image>();
        TextMeshProUGUI message = messagePanel.GetChild(1).GetComponent<TextMeshProUGUI>();
        panel.CrossFadeAlpha(0.0f, 0.0f, true);
        message.CrossFadeAlpha(0.0f, 0.0f, true);
        message.text = mess;
        // Waiting one frame lets the instant zero alpha apply first, so panel and text fade in
        // from transparent over 0.5 seconds.
        yield return null;
        panel.CrossFadeAlpha(1.0f, 0.5f, true);
        message.CrossFadeAlpha(1.0f, 0.5f, true);
    }
    private IEnumerator HideMessage()
    {
        if (!messagePanel.gameObject.active)
            yield break;
        Image panel = messagePanel.GetChild(0).GetComponent<Image>();
        TextMeshProUGUI message = messagePanel.GetChild(1).GetComponent<TextMeshProUGUI>();
        panel.CrossFadeAlpha(0.0f, 0.2f, true);
        message.CrossFadeAlpha(0.0f, 0.2f, true);
        yield return new WaitForSeconds(0.2f);
        messagePanel.gameObject.active = false;
    }
    private IEnumerator ToPos(int page)
    {
        // Each page is 815 units wide, so page 2 sits at x = -1630, with y fixed at 50.
        Vector3 tarPos = new Vector3(page * -815, 50);
        float current = container.localPosition.x;
        while (Mathf.Abs(current - tarPos.x) > 5f)
        {
            // Moves a quarter of the remaining distance each frame. From 0 toward -815 the x goes
            // to -203.75, then -356.6. The loop stops within 5 units, where the position is
            // snapped and canChange is restored.
            container.localPosition = Vector3.Lerp(container.localPosition, tarPos, 0.25f);
            current = container.localPosition.x;
            yield return null;
        }
        canChange = true;
        container.localPosition = tarPos;
    }
    void Update()
    {
        if(Input.touchCount>0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                touchBegin = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                touchEnd = touch.position;
                float swipeX = touchEnd.x - touchBegin.x;
                if (Mathf.Abs(swipeX)>50f)
                {
                    // The direction is the opposite sign of the swipe. A swipe of -120 pixels
                    // calls ToChapter(1) and moves to the next page; horizontal moves of 50 pixels
                    // or less are ignored.
                    ToChapter(-(int)(swipeX / Mathf.Abs(swipeX)));
                }
            }
        }
    }

    public void PurchaseBoth()
    {
        Support.Instance.Purchase("HeroParrot_Chapter3_Chapter4");
    }
    public void OnPurchaseBoth()
    {
        // Sets both purchase flags. Chapter 3 level 1 opens here only if chapter 2 is already
        // finished; chapter 4 still waits on the finish check in ToChapter.
        PlayerPrefs.SetInt("Chapter" + 3, 1);
        PlayerPrefs.SetInt("Chapter" + 4, 1);
        StartCoroutine(HidePurchasePanel());
        if (PlayerPrefs.GetInt("IsChapter" + (2) + "Finished", 0) == 1) // Yo, mở chapter tiếp theo niè
        {
            PlayerPrefs.SetInt("Chapter" + (3) + "Level1", 1);
            Init();
        }
    }
    public void PurchaseChapter(int chapter)
    {
        Support.Instance.Purchase("HeroParrot_Chapter" + chapter);
    }
    /// <summary>
    /// Same flow for one chapter, checking the finish flag of the chapter before it. For example,
    /// buying chapter 4 tests "IsChapter3Finished".
    /// </summary>
    public void OnPurchaseChapter(int chapter)
    {
        PlayerPrefs.SetInt("Chapter" + chapter, 1);
        StartCoroutine(HidePurchasePanel());
        if (PlayerPrefs.GetInt("IsChapter" + (chapter-1) + "Finished", 0) == 1) // Yo, mở chapter tiếp theo niè
        {
            PlayerPrefs.SetInt("Chapter" + (chapter) + "Level1", 1);
            Init();
        }
    }
}
