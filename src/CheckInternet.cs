/*
 * Probes connectivity by downloading from a configurable server and, if that yields nothing, from
 * a fixed backup, recording the outcome in connected and isDone. Results arrive only after the
 * requests finish on later frames, so callers poll IsDone before reading IsConnected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckInternet : MonoBehaviour
{

	public static CheckInternet Instance { get; set; }


	private bool isDone = false;

	private bool connected = false;
	void Start()
	{
		Instance = this;
	}

	public bool CheckInternetAvailablity()
	{
		bool check = false;
		StartCoroutine(Check((isConnected) =>
		{
			if (isConnected)
			{
				check = true;
			}
			else
			{
				check = false;
			}
		}));

		return check;
	}

	public bool IsDone()
	{
		return isDone;
	}

	public bool IsConnected()
	{
		return connected;
	}

    IEnumerator Check(Action<bool> action)
    {
        string url = PlayerPrefs.GetString("InternetCheckingServer", "https://connectivity.example/autoupdate");
        // An empty stored setting falls back to the default server.
        if(string.IsNullOrEmpty(url))
        {
            url = "https://connectivity.example/autoupdate";
        }
        WWW www = new WWW(url);
        yield return www;
        // A download of at least one byte counts as connected. The callback runs before the flags
        // are set on success, and after them on failure.
        if (www.isDone && www.bytesDownloaded > 0)
        {
            Debug.Log("CONNECTED");
            action(true);
            connected = true;
            isDone = true;
        }
        else
        {
            Debug.Log("CHECK AGAIN");
            WWW backUpWWW = new WWW("https://connectivity.example/autoupdate");
            yield return backUpWWW;
            if (backUpWWW.isDone && backUpWWW.bytesDownloaded > 0)
            {
                Debug.Log("CONNECTED");
                action(true);
                connected = true;
                isDone = true;
            }
            else
            {
                Debug.Log("NO CONNECTION");
                connected = false;
                isDone = true;
                action(false);
            }
            backUpWWW.Dispose();
        }
        www.Dispose();
    }
}
