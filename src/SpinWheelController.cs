using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Lucky wheel next to the daily reward board. Each spin costs one spin coin ("CurrentSpinCoin",
/// 1 on a new game), lands on a random slot and pays that slot's gems, then the wheel closes.
/// </summary>
public class SpinWheelController : MonoBehaviour
{
    [SerializeField]
    private GameObject wheelPanel;
    [SerializeField]
    private Transform wheel;
    [SerializeField]
    private TextMeshProUGUI spinCoinText;
    /// <summary>
    /// Gems per slot, clockwise from the pointer; slot i is reached at i * 360 / length degrees.
    /// </summary>
    [SerializeField]
    private int[] prizes = { 10, 20, 50, 5, 100, 15, 30, 200 };
    [SerializeField]
    private float spinTime = 3f;

    private bool isActive;
    private bool isSpinning;

    public int CurrentSpinCoin
    {
        get { return PlayerPrefs.GetInt("CurrentSpinCoin", 1); }
        private set { PlayerPrefs.SetInt("CurrentSpinCoin", value); }
    }

    public void AddCoin(int n)
    {
        CurrentSpinCoin += n;
        UpdateText();
    }

    public bool IsActive()
    {
        return isActive;
    }

    /// <summary>
    /// Opens the board this sits on as well, so the spin can run while the tutorial opens it.
    /// </summary>
    public void ActiveWheel()
    {
        isActive = true;
        gameObject.SetActive(true);
        wheelPanel.SetActive(true);
        UpdateText();
    }

    /// <summary>
    /// The wheel's close button; ignored while spinning.
    /// </summary>
    public void DeactiveWheel()
    {
        if (isSpinning)
            return;
        isActive = false;
        wheelPanel.SetActive(false);
    }

    public void Spin()
    {
        if (isSpinning)
            return;
        if (CurrentSpinCoin < 1)
        {
            MessageDialog.Instance.ShowMessage("You have no <sprite=5>\nClaim the daily reward to get one");
            return;
        }
        CurrentSpinCoin--;
        UpdateText();
        StartCoroutine(Spinning(Random.Range(0, prizes.Length)));
    }

    /// <summary>
    /// Five full turns plus the slot's angle, slowing down towards the end.
    /// </summary>
    IEnumerator Spinning(int slot)
    {
        isSpinning = true;
        float to = 360f * 5 + slot * 360f / prizes.Length;
        float time = 0;
        while (time < spinTime)
        {
            time += Time.deltaTime;
            float t = Mathf.Min(1, time / spinTime);
            wheel.localEulerAngles = new Vector3(0, 0, -to * (1 - (1 - t) * (1 - t)));
            yield return null;
        }
        wheel.localEulerAngles = new Vector3(0, 0, -slot * 360f / prizes.Length);
        Debug.Log("Spin: slot " + slot + " prize " + prizes[slot]);
        MenuController.Instance.AddCoinToAcc(prizes[slot]);
        yield return new WaitForSeconds(1f);
        isSpinning = false;
        DeactiveWheel();
    }

    private void UpdateText()
    {
        spinCoinText.text = CurrentSpinCoin + "<sprite=5>";
    }
}
