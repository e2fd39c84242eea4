/*
 * A store panel that passes purchase, rewarded-ad and restore requests to Support.Instance, and
 * credits coins through MenuController.Instance when OnPurchase or OnAd is called.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class StoreController : MonoBehaviour
{
    [SerializeField]
    private AudioClip successSFX;
    private void Start()
    {
        Instance = this;
    }

    public static StoreController Instance { get; set; }
    private void Close()
    {
        gameObject.active = false;
    }

    public void Purchase(string id)
    {
        if (Instance == null)
        {
            Instance = this;
        }
        Support.Instance.Purchase(id);
    }
    public void OnPurchase(string id)
    {
        // The character at index 17 of id picks the coin amount, so '3' gives coinAmounts[3],
        // which is 1800 coins; a shorter id, a non-digit or a digit above 5 throws.
        int lastNumber = int.Parse(id[17].ToString());
        int[] coinAmounts = { 0, 500, 1100, 1800, 2500, 3500 };
        Debug.Log("BUY GEM " + lastNumber);
        MenuController.Instance.AddCoinToAcc(coinAmounts[lastNumber]);
    }
    public void OpenAd()
    {
        Support.Instance.ShowRewardedAd("REWARD_COIN_STORE");
    }

    public void OnAd()
    {
        MenuController.Instance.AddCoinToAcc(20);
    }
    public void Restore()
    {
        Support.Instance.Restore();
    }
}
