using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// One pending offer ("energy", "coin" or "rate") behind the offer button of the Menu or the Game. Taking
/// an energy or coin offer opens the matching reward ad (in the Game, where there is no menu, Support's
/// energy ad) and stores the time MenuController checks (30 minutes).
/// </summary>
public class OfferManager : MonoBehaviour
{
    public static OfferManager Instance { get; set; }

    [SerializeField]
    private GameObject offerBtn;
    [SerializeField]
    private GameObject offerPanel;
    [SerializeField]
    private TextMeshProUGUI messageText;

    private string type;
    private string message;
    private int amount;

    private void Awake()
    {
        Instance = this;
    }

    public void PushOffer(string type, string message, int amount)
    {
        PushOffer(type, message, amount, false);
    }

    /// <summary>
    /// Without replace, an offer that is already waiting is kept.
    /// </summary>
    public void PushOffer(string type, string message, int amount, bool replace)
    {
        if (this.type != null && !replace)
            return;
        this.type = type;
        this.message = message;
        this.amount = amount;
        Debug.Log("Offer: " + type + " " + amount);
    }

    public void Active()
    {
        offerBtn.SetActive(true);
    }

    public void ForceActiveOffer()
    {
        OpenOffer();
    }

    /// <summary>
    /// The offer button: the rate offer opens the menu's rate panel, the others the offer panel.
    /// </summary>
    public void OpenOffer()
    {
        if (type == null)
            return;
        if (type == "rate")
        {
            MenuController.Instance.rateUI2.SetActive(true);
            return;
        }
        messageText.text = message;
        offerPanel.SetActive(true);
    }

    /// <summary>
    /// The offer panel's accept button.
    /// </summary>
    public void OnClickOffer()
    {
        if (type == "energy")
        {
            PlayerPrefs.SetString("LastTimeClickOfferEnergy", System.DateTime.Now.ToString());
            if (MenuController.Instance != null)
                MenuController.Instance.OpenRewardEnergyAd();
            else
                Support.Instance.ShowRewardedAd("REWARD_ENERGY_PANEL3");
        }
        else if (type == "coin")
        {
            PlayerPrefs.SetString("LastTimeClickOfferCoin", System.DateTime.Now.ToString());
            MenuController.Instance.OpenRewardCoinAd();
        }
        Hide();
    }

    public void Hide()
    {
        type = null;
        offerBtn.SetActive(false);
        offerPanel.SetActive(false);
    }
}
