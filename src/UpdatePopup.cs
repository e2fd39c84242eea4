using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the latest version and the news set in the scene; shows the update popup when the latest
/// version is newer than the installed one.
/// </summary>
public class UpdatePopup : MonoBehaviour
{
    public static UpdatePopup Instance { get; set; }

    [SerializeField]
    private GameObject popup;
    [SerializeField]
    private string latestVersion;
    [SerializeField]
    private string news;

    private void Awake()
    {
        Instance = this;
    }

    public void Check()
    {
        Debug.Log("Version: " + Application.version + " latest: " + latestVersion);
        if (IsNewer(latestVersion, Application.version))
        {
            popup.SetActive(true);
        }
    }

    public void OnClickUpdate()
    {
        Support.Instance.OpenURL(Support.Instance.link_ANDROID);
        popup.SetActive(false);
    }

    public void OnClickLater()
    {
        popup.SetActive(false);
    }

    public string GetNews()
    {
        return news;
    }

    /// <summary>
    /// Compares number by number, so "1.10" is newer than "1.9"; a missing part counts as 0.
    /// </summary>
    private bool IsNewer(string latest, string current)
    {
        string[] a = (latest ?? "").Split('.');
        string[] b = (current ?? "").Split('.');
        for (int i = 0; i < Mathf.Max(a.Length, b.Length); i++)
        {
            int x = 0, y = 0;
            if (i < a.Length) int.TryParse(a[i], out x);
            if (i < b.Length) int.TryParse(b[i], out y);
            if (x != y)
                return x > y;
        }
        return false;
    }
}
