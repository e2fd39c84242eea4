/*
 * On request, fetches a time server's response and logs the byte count, the response text and the
 * local clock side by side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class DateTime2 : MonoBehaviour
{

	public static DateTime2 Instance { get; set; }

	void Start()
	{
		Instance = this;
	}

	public void GetOnlineTime()
	{
		StartCoroutine(GetTime());
	}

	IEnumerator GetTime()
	{
		WWW www = new WWW("http://time.example/gettime.php");
		yield return www;
		Debug.Log(www.bytesDownloaded + "   " + www.text + "  " + DateTime.Now);
		www.Dispose();
		DateTime onlineTime = new DateTime();

	}


}
