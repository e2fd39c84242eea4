/*
 * Runs an energy meter saved in PlayerPrefs: DecreaseEnergy spends energy, which regains one point
 * every 300 seconds up to a maximum that coins or purchases can raise. Start loads the saved
 * values, and Init credits points earned while the app was away. While isActivated marks energy as
 * below maximum, Update then calls CheckTime once a second. lastEnergyRefillTime, saved as a
 * string, anchors every countdown, so each SetRefillTime call restarts the 300-second cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnergyManager : MonoBehaviour
{

	public static EnergyManager Instance { get; set; }


	[SerializeField]
	private TextMeshProUGUI barText;

	[SerializeField]
	private TextMeshProUGUI timerText;

	[SerializeField]
	private TextMeshProUGUI notifyText;

	[SerializeField]
	private TextMeshProUGUI currentMaxEnergyText;

	[SerializeField]
	private TextMeshProUGUI upgradeAmountText;


	[SerializeField]
	private Image heartImg;

	private int currentEnergy;
	/// <summary>
	/// Static, so it is shared by every instance of the component.
	/// </summary>
	private static DateTime lastEnergyRefillTime;
	private int maxEnergy;
	private TimeSpan t;
	
	[SerializeField]
	private GameObject hearts;

	[SerializeField]
	private AudioClip upgradeSFX;

	private bool isInit = false;
	private bool isClicked = false;
	private float timer;

	private int upgradeAmount = 10;

	private bool isActivated = false;
	private int timeBetweenRefill =  300;

	/// <summary>
	/// Energy each purchasable pack adds to the maximum, indexed by OnPurchaseEnergy.
	/// </summary>
	private int[] pack = new int[] { 10, 25, 50, 100,999};
	void Start()
	{
		Instance = this;

		maxEnergy = PlayerPrefs.GetInt("MaxEnergy", 15);
        upgradeAmount = PlayerPrefs.GetInt("UpgradeAmount", 10);
		currentEnergy = PlayerPrefs.GetInt("CurrentEnergy", maxEnergy);

		if (currentMaxEnergyText != null)
		{
			currentMaxEnergyText.text = "<size=100>upgrade <size=150><sprite=6></size>+1<size=50>\nincrease max size\n<size=140> " + maxEnergy + " <sprite=6>";
			upgradeAmountText.text = upgradeAmount + "<sprite=2>";
		}

		lastEnergyRefillTime = DateTime.Parse(PlayerPrefs.GetString("InitRefillTime", DateTime.Now.ToString()));
		// Splits the interval into minutes and seconds: 300 gives 5 minutes 0 seconds, which
		// SetTimer counts down from.
		t = new TimeSpan(0, timeBetweenRefill / 60, timeBetweenRefill - (timeBetweenRefill / 60) * 60);

		SetEnergyText();

		Init();
		
	}

	

	private void Init()
	{
		TimeSpan difference = DateTime.Now.Subtract(lastEnergyRefillTime);
		// Example: 700 seconds away gives 2 refills with a remainder of 100. Each refill stops at
		// the maximum, and the anchor is backdated 100 seconds so the next point comes 200 seconds
		// later.
		int energyRefill = (int)difference.TotalSeconds / timeBetweenRefill;
		int remainder = (int)difference.TotalSeconds - energyRefill * timeBetweenRefill;
		for (int i = 1; i <= energyRefill; i++)
		{
			IncreaseEnergy(1);
		}

		SetRefillTime(DateTime.Now.Add(new TimeSpan(0, 0, -remainder)));
		if (currentEnergy >= maxEnergy)
		{
			isActivated = false;
			timerText.gameObject.active = false;
		}
		else
		{
			isActivated = true;
			timerText.gameObject.active = true;
		}
		isInit = true;
	}



	#region Upgrade

	public void UpgradeStorage()
	{
		if (isClicked)
		{
			return;
		}

		// Blocks repeat taps until PopUp finishes or the coin check fails.
		isClicked = true;

		int coin = PlayerPrefs.GetInt("Coin", 0);

		if (coin >= upgradeAmount)
		{
			coin -= upgradeAmount;
			PlayerPrefs.SetInt("Coin", coin);
			MenuController.Instance.UpdateAllCoinBoard(coin);
			AddMaxEnergy();
			SetUpgradeAmount();
			upgradeAmountText.text = upgradeAmount + "<sprite=2>";
			currentMaxEnergyText.text = "<size=100>upgrade <size=150><sprite=6></size>+1<size=50>\nincrease max size\n<size=140> " + maxEnergy + " <sprite=6>";
			SetEnergyText();
			StartCoroutine(PopUp());
			SFXPlayer.Instance.PlaySFX(upgradeSFX, 1f);
			FBManager.Instance.LogUpgradeChest();
		}
		else
		{
			isClicked = false;
			OfferManager.Instance.PushOffer("coin", "You want some <sprite=2>", 50, true);
			OfferManager.Instance.ForceActiveOffer();
		}
	}

	IEnumerator PopUp()
	{
		float step = 0.05f;
		var energyText = currentMaxEnergyText.transform;
		var energyBar = barText.transform;
		// Grows the text and bar by 0.05 per frame past the upper scale, pauses, shrinks them
		// back, then snaps both to their rest scales.
		while (energyText.localScale.x < 0.7503787f)
		{
			energyText.localScale += new Vector3(step, step);
			energyBar.localScale += new Vector3(step, step);
			yield return null;
		}
		yield return new WaitForSeconds(0.05f);
		while (energyText.localScale.x > 0.5041304f)
		{
			energyText.localScale -= new Vector3(step, step);
			energyBar.localScale -= new Vector3(step, step);
			yield return null;
		}
		energyText.localScale = new Vector3(0.5041304f, 0.5041304f);
		energyBar.localScale = Vector3.one;
		isClicked = false;
	}
	

	public void SetUpgradeAmount()
	{
		// Each upgrade costs 15 coins more than the last: 10, then 25, then 40.
		upgradeAmount += 15;
		PlayerPrefs.SetInt("UpgradeAmount", upgradeAmount);
	}

	public void AddMaxEnergy()
	{
		maxEnergy += 1;
		PlayerPrefs.SetInt("MaxEnergy", maxEnergy);
		timerText.gameObject.active = true;
		// A raised maximum leaves energy below it, so the countdown starts from now unless it is
		// already running.
		if (!isActivated)
		{
			isActivated = true;
			SetRefillTime(System.DateTime.Now);
		}
	}
	#endregion

	#region Refill
	public void PurchaseEnergy(string id)
	{
		Support.Instance.Purchase(id);
	}

    public void OnPurchaseEnergy(string id)
    {
        int e = 0;
		id = id.ToLower();
        // Ids are compared in lowercase; an unrecognised id leaves e at 0 and grants the first
        // pack.
        if (id.Equals("heroparrot_energypack1"))
        {
            e = 0;
        }
        else if (id.Equals("heroparrot_energypack2"))
        {
            e = 1;
        }
        else if (id.Equals("heroparrot_energypack3"))
        {
            e = 2;
        }
        else if (id.Equals("heroparrot_energypack4"))
        {
            e = 3;
        }
        else if (id.Equals("heroparrot_energypack5"))
        {
            e = 4;
        }
        Debug.Log("BUY ENERGY " + (e+1));
        // Raises the maximum first, so EnergyRefill then fills to the new value.
        AddMaxEnergy(pack[e]);
        EnergyRefill();
        MessageDialog.Instance.ShowMessage("<size=60><sprite=6> capacity increased!\n<size=100>" + pack[e] + "<sprite=6>");
    }

	public void AddMaxEnergy(int amount)
	{
		maxEnergy += amount;
		PlayerPrefs.SetInt("MaxEnergy", maxEnergy);
        currentMaxEnergyText.text = "<size=100>upgrade <size=150><sprite=6></size>+1<size=50>\nincrease max size\n<size=140> " + maxEnergy + " <sprite=6>";
        timerText.gameObject.active = true;
		if (!isActivated)
		{
			isActivated = true;
			SetRefillTime(System.DateTime.Now);
		}
	}

	public int GetEnergy()
	{
		// Reads the saved value rather than the field, defaulting to the maximum.
		return PlayerPrefs.GetInt("CurrentEnergy",GetMaxEnergy());
	}

	public int GetMaxEnergy()
	{
		return PlayerPrefs.GetInt("MaxEnergy", maxEnergy);
		
	}
	public int GetWaitTime()
	{
		return timeBetweenRefill;
	}

	IEnumerator ShowNotification(string mess)
	{
		notifyText.text = mess;
		notifyText.gameObject.active = true;
		heartImg.gameObject.active = true;
		// Alpha is zeroed at once and the fade-in waits a frame, so it starts from transparent.
		notifyText.CrossFadeAlpha(0, 0, true);
		heartImg.CrossFadeAlpha(0, 0, true);
		yield return null;
		notifyText.CrossFadeAlpha(1, 0.5f, true);
		heartImg.CrossFadeAlpha(1, 0.5f, true);
		yield return new WaitForSeconds(1f);
		notifyText.CrossFadeAlpha(0, 0.5f, true);
		heartImg.CrossFadeAlpha(0, 0.5f, true);
		yield return new WaitForSeconds(0.5f);
		notifyText.gameObject.active = false;
		heartImg.gameObject.active = false;
	}

	public bool DecreaseEnergy( int step)
	{
		// Fails when energy is below the cost: it offers energy instead and spends nothing.
		if (currentEnergy <= step - 1)
		{
			OfferManager.Instance.PushOffer("energy", "You want some <sprite=4>", 5, true);
			OfferManager.Instance.ForceActiveOffer();
			return false;
		}

		if (currentEnergy <= 5 && OfferManager.Instance != null)
		{
			OfferManager.Instance.Active();
			OfferManager.Instance.PushOffer("energy", "Please accept my gift <sprite=2>", 5, true);
		}
		// Spending from a full meter restarts the refill clock now, so the first regained point
		// comes a full interval later.
		if (currentEnergy >= maxEnergy)
		{
			SetRefillTime(System.DateTime.Now);
		}

		StartCoroutine(ShowNotification("-" + step));
		currentEnergy -= step;

		PlayerPrefs.SetInt("CurrentEnergy", currentEnergy);
		if (currentEnergy >= maxEnergy)
		{
			isActivated = false;
		}
		else
		{
			isActivated = true;
			timerText.gameObject.active = true;
		}
		SetEnergyText();
		return true;

	}
	
    public void EnergyRefill(int value)
    {
		hearts.active = true;
        StartCoroutine(RefillFX(value));
    }

	public void EnergyRefill()
	{
		currentEnergy = maxEnergy;
		isActivated = false;
		timerText.gameObject.active = false;
		PlayerPrefs.SetInt("CurrentEnergy", currentEnergy);
		SetEnergyText();
		SetRefillTime(System.DateTime.Now);
		SFXPlayer.Instance.PlaySFX(upgradeSFX, 1f);
		StartCoroutine(RefillFX());
	}
	
    IEnumerator RefillFX()
    {
        float step = 0.01f;
        var energyBar = barText.transform;
        while (energyBar.localScale.x < 1.3f)
        {
            energyBar.localScale += new Vector3(step, step);
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        while (energyBar.localScale.x > 1f)
        {
            energyBar.localScale -= new Vector3(step, step);
            yield return null;
        }
        energyBar.localScale = Vector3.one;
    }

    IEnumerator RefillFX(int value)
	{
		yield return new WaitForSeconds(0.8f);
		// After a 0.8-second delay, adds one point every 0.1 seconds through the uncapped
		// overload, so the result can exceed the maximum.
		for(int i =0;i < value;i++)
		{
            IncreaseEnergy(1, true);
            yield return new WaitForSeconds(0.1f);
		}
		hearts.active = false;
	}

	
	public void IncreaseEnergy(int step)
	{
        // At or above the maximum nothing is added, and the countdown stops and its text is
        // hidden.
        if (currentEnergy >= maxEnergy)
		{
			isActivated = false;
			timerText.gameObject.active = false;
			return;
		}
		currentEnergy += step;
		PlayerPrefs.SetInt("CurrentEnergy", currentEnergy);
		SetEnergyText();

    }

    /// <summary>
    /// Adds without checking the maximum.
    /// </summary>
    public void IncreaseEnergy(int step, bool bonus)
    {
        currentEnergy += step;
        PlayerPrefs.SetInt("CurrentEnergy", currentEnergy);
        SetEnergyText();
    }

    private void SetEnergyText()
	{
		barText.text = currentEnergy + "/" + maxEnergy;
	}

	private void SetTimer(TimeSpan current)
	{
		// Shows the time left: 70 seconds elapsed leaves 3:50, printed as "03:50" with seconds
		// padded to two digits.
		current = t.Subtract(current);
		timerText.text = "0" + current.Minutes + ":";
		if (current.Seconds >= 10)
		{
			timerText.text += current.Seconds;
		}
		else
		{
			timerText.text += "0" + current.Seconds;
		}
	}

	public void SetRefillTime(DateTime dt)
	{
		lastEnergyRefillTime = dt;
		PlayerPrefs.SetString("InitRefillTime", lastEnergyRefillTime.ToString());

		// Shows the countdown start one second under the interval: 300 gives "04:59".
		timerText.text = "0" + ((timeBetweenRefill - 1) / 60) + ":" + (timeBetweenRefill - 1 - ((timeBetweenRefill - 1) / 60) * 60);

	}

	public void CheckTime()
	{
		if (currentEnergy >= maxEnergy)
		{
			timerText.gameObject.active = false;
			return;
		}
		else
		{
			timerText.gameObject.active = true;
		}

		TimeSpan timeCurrent = DateTime.Now.Subtract(lastEnergyRefillTime);

		// Once a full interval has passed, one point is added and the cycle restarts from now.
		if (timeCurrent.TotalSeconds < timeBetweenRefill)
		{
			SetTimer(timeCurrent);
		}
		else
		{
			IncreaseEnergy(1);
			SetRefillTime(System.DateTime.Now);
		}
	}

	void Update()
	{
		if (!isActivated)
		{
			return;
		}

		// Limits CheckTime to once per second of game time.
		if (timer > 0)
		{
			timer -= Time.deltaTime;
			return;
		}
		timer = 1;
		CheckTime();
	}

	#endregion


	void OnApplicationPause(bool pause)
	{
		// Only resuming matters here: it re-runs Init to credit time spent in the background, and
		// only after Start has run it once.
		if (pause)
		{
			return;
		}
		if (isInit)
		{
			Init();
		}
	}
}
