/*
 * Runs a five-slot daily reward panel whose streak index and next claim time are saved in
 * PlayerPrefs. Start loads that state, builds the slot list from the holder's children and hides
 * the markers of slots already claimed. Init then either shows a countdown under the current slot,
 * offers the reward, or resets the streak when more than a day has passed. Claim pays the current
 * slot's prize, moves the time on by 24 hours and advances the index. OnEnable repeats the refresh
 * each time the panel reopens, and Update blinks the timer's separator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;

public class BullentineControlle : MonoBehaviour
{
    [SerializeField]
    Transform holder;
    [SerializeField]
    Transform light;
    [SerializeField]
    Transform timer;
    /// <summary>
    /// One entry per child of holder except the last. In each slot, child 1 is the reward marker
    /// that TearDown slides away, and child 2 is the highlight shown while the slot can be claimed.
    /// </summary>
    Transform[] days;
    /// <summary>
    /// Index of the next slot to claim, kept between 0 and 4 and saved as "DayInARow". Slots below
    /// this index count as claimed.
    /// </summary>
    int dayInARow;
    /// <summary>
    /// Coins paid for each slot, indexed by dayInARow, so its five entries match the wrap at 5 in
    /// Claim.
    /// </summary>
    int[] prizes = { 20, 50, 150, 250, 300 };
    /// <summary>
    /// This field is never assigned or read; the next claim time is held in nextClaimTime.
    /// </summary>
    System.DateTime lastGetRewardTime;
    System.DateTime nextClaimTime;
    [SerializeField]
    TextMeshProUGUI timerDailyRewardText;
    [SerializeField]
    private TextMeshProUGUI notifyText ,newsText;
    private float delay = 0.5f;
    /// <summary>
    /// Set at the end of Start. OnEnable runs before Start on first activation, so this flag makes
    /// it skip the refresh until days exists.
    /// </summary>
    bool isInit;
    int count;

    public static BullentineControlle Instance { get; set; }
    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        // nextClaimTime holds the earliest time the current slot can be claimed; on first run it
        // defaults to midnight today, so the first reward is available at once.
        nextClaimTime = System.DateTime.Parse(PlayerPrefs.GetString("TodayReward", System.DateTime.Today.ToString()));
        dayInARow = PlayerPrefs.GetInt("DayInARow", 0);
        SetNews(UpdatePopup.Instance.GetNews());
        // For example, a holder with six children gives five slots.
        days = new Transform[holder.GetChildCount() - 1];
        for (int i = 0; i < days.Length; i++)
        {
            days[i] = holder.GetChild(i);
            if(i < dayInARow)
            {
                days[i].GetChild(1).gameObject.active = false;
                days[i].GetChild(2).gameObject.active = false;
            }
        }
        Init();
        isInit = true;
    }

    private void OnEnable()
    {
        if (isInit)
        {
            MenuController.Instance.HideBullentineNotifier();
            for (int i = 0; i < days.Length; i++)
            {
                if (i < dayInARow)
                {
                    days[i].GetChild(1).gameObject.active = false;
                    days[i].GetChild(2).gameObject.active = false;
                }
            }
            Init();
        }
    }

    public void SetNews(string s)
    {
        newsText.text = s;
    }

    // Update is called once per frame
    void Update()
    {
        // Every 0.5 s this swaps ':' and ' ' in the timer text so the separator blinks. SetTimer
        // rewrites the text, so after it runs the blink starts again from a colon.
        if(delay > 0)
        {
            delay -= Time.deltaTime;
        }
        else
        {
            delay = 0.5f;
            string s = timerDailyRewardText.text;
            if(count == 0)
            {
                s = s.Replace(":", " ");
                count = 1;
            }else
            {
                s = s.Replace(" ", ":");
                count = 0;
            }
            timerDailyRewardText.text = s;
        }
    }

    /// <summary>
    /// Writes the time left until nextClaimTime as "HH:MM". Only the Hours component is used, so spans of a
    /// day or more drop the days part.
    /// </summary>
    void SetTimer()
    {
        int hours = 0, minutes = 0;
        // For example, 3 h 5 min left gives "03:05".
        System.TimeSpan span = nextClaimTime.Subtract(System.DateTime.Now);
        timerDailyRewardText.text = string.Empty;
        if(span.Hours <= 9) timerDailyRewardText.text += "0";
        timerDailyRewardText.text += span.Hours + ":";
        if(span.Minutes <= 9) timerDailyRewardText.text += "0";
        timerDailyRewardText.text += span.Minutes;
    }

    void ResetDay()
    {
        // Today.AddHours(24) is the coming midnight, so after a reset the first slot opens at
        // midnight rather than at once.
        nextClaimTime = System.DateTime.Today.AddHours(24);
        PlayerPrefs.SetString("TodayReward", nextClaimTime.ToString());
        dayInARow = 0;
        PlayerPrefs.SetInt("DayInARow", dayInARow);
        SetTimer();
        for (int i = 0; i < days.Length; i++)
        {
            days[i].GetChild(1).gameObject.active = true;
            // Puts back the marker that TearDown slid down and hid.
            days[i].GetChild(1).localPosition = new Vector3(0, -11.2f);
            days[i].GetChild(2).gameObject.active = false;
        }
        timer.gameObject.active = true;
        timer.localPosition = new Vector3(days[dayInARow].localPosition.x, -153.9f);
    }

    void Init()
    {
        bool hasChange = false;
        // For example, with nextClaimTime at Monday 00:00, at Monday 10:00 elapsed is 10 h and the
        // reward is offered. At Tuesday 01:00 elapsed is 25 h and the streak resets.
        System.TimeSpan elapsed = System.DateTime.Now.Subtract(nextClaimTime);
        if (System.DateTime.Now > nextClaimTime)
        {
            if(elapsed.TotalHours > 24)
            {
                ResetDay();
            }else
            {
                hasChange = true;
                notifyText.text = "<size=20>get your reward now<size=40>!";
                timer.gameObject.active = false;
                days[dayInARow].GetChild(2).gameObject.active = true;
                light.gameObject.active = true;
                light.localPosition = new Vector3(days[dayInARow].localPosition.x + 1.3f, -110.6f);
            }
        }
        else
        {
            timer.gameObject.active = true;
            timer.localPosition = new Vector3(days[dayInARow].localPosition.x, -153.9f);
            SetTimer();
        }
    }

    IEnumerator TearDown(Transform t)
    {
        t.GetComponent<Image>().CrossFadeAlpha(0, 0.5f, true);
        t.GetComponentInChildren<TextMeshProUGUI>().CrossFadeAlpha(0, 0.5f, true);
        // Moves the marker 5 units a frame until its y reaches -100 while the fade runs over 0.5
        // s, then hides it.
        while(t.localPosition.y > -100)
        {
            t.localPosition -= new Vector3(0, 5);
            yield return null;
        }
        t.gameObject.active = false;
    }

    public void Claim()
    {
        // PushReward reads prizes[dayInARow] before the index is advanced below, so claiming slot
        // 0 pays 20.
        PushReward();
        light.gameObject.active = false;
        notifyText.text = string.Empty;
        days[dayInARow].GetChild(2).gameObject.active = false;
        StartCoroutine(TearDown(days[dayInARow].GetChild(1)));
        // The next time is counted from the previous slot time, not from now, so a late claim
        // leaves less than 24 h until the next one.
        nextClaimTime = nextClaimTime.AddHours(24);
        SetTimer();
        dayInARow++;
        // After the fifth claim the index wraps to 0. ResetDay runs 1 s later, after the marker
        // animation, and overwrites the time set above with the coming midnight. Invoke finds
        // ResetDay by its name string, so renaming that method breaks the call.
        if(dayInARow == 5)
        {
            dayInARow = 0;
            Invoke("ResetDay", 1f);
        }
        timer.gameObject.active = true;
        timer.localPosition = new Vector3(days[dayInARow].localPosition.x, -153.9f);
        PlayerPrefs.SetInt("DayInARow", dayInARow);
        PlayerPrefs.SetString("TodayReward", nextClaimTime.ToString());
    }

    void PushReward()
    {
        MessageDialog.Instance.ShowMessage("<size=60>Daily reward\n<size=50>" + prizes[dayInARow] + "<sprite=2> + 1<sprite=5>");
        MenuController.Instance.AddCoinToAcc(prizes[dayInARow], false);
        // The extra spin is added through a SpinWheelController on this same GameObject, so the
        // component must be present there.
        GetComponent<SpinWheelController>().AddCoin(1);
    }

    bool CheckForNewDay()
    {
        return false;
    }

    void Deactive()
    {
        MenuController.Instance.UpdateBullentineNotifier();
        gameObject.active = false;
    }
}
