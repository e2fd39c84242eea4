/*
 * Singleton dialog that shows one text message at a time. While one is showing, further
 * single-argument messages are queued in order, and Hide shows the next one. ShowMessagePause also
 * freezes time after a short delay, which Hide undoes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MessageDialog : MonoBehaviour
{
    public static MessageDialog Instance { get; set; }

    public TextMeshProUGUI text, title;
    [SerializeField]
    private AudioClip notifySFX;
    /// <summary>
    /// First-in, first-out list of messages that arrived while isShowing was true; Hide takes index
    /// 0 first.
    /// </summary>
    private List<string> queueMessage = new List<string>();
    private bool isShowing;
    private void Awake()
    {
        // Deactivates itself on Awake, so it stays hidden until a Show method activates it.
        Instance = this;
        transform.localScale = Vector3.one;
        gameObject.SetActive(false);
    }
    public void ShowMessage(string message)
    {
        if (isShowing)
        {
            queueMessage.Add(message);
            return;
        }

        SFXPlayer.Instance.PlaySFX(notifySFX, 1f);
        isShowing = true;
        gameObject.SetActive(true);
        text.text = message;
    }
    /// <summary>
    /// This overload shows at once with no sound, replacing any visible message instead of
    /// queueing.
    /// </summary>
    public void ShowMessage(string title, string message)
    {
        isShowing = true;
        gameObject.SetActive(true);
        text.text = message;
        this.title.text = title;
    }
    public void ShowMessagePause(string message)
    {
        gameObject.SetActive(true);
        text.text = message;
        Invoke("Pause", 0.4f);
    }
    private void Pause()
    {
        Time.timeScale = 0;
    }
    public void Hide()
    {
        // Hide always restores time scale and cancels a pause that ShowMessagePause has not set yet.
        CancelInvoke("Pause");
        Time.timeScale = 1;
        isShowing = false;
        gameObject.SetActive(false);
        // Showing the queued message sets isShowing again, so the rest of the queue waits for the
        // next Hide.
        if(queueMessage.Count != 0)
        {
            ShowMessage(queueMessage[0]);
            queueMessage.RemoveAt(0);
        }
    }

}
