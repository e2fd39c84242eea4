using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Selector : MonoBehaviour
{
	public static Selector Instance { get; set; }
	public Transform holder, container;

	private int selectedIndex = 0;
	private List<GameObject> players = new List<GameObject>();
	private List<GameObject> lockers = new List<GameObject>();
	private Sprite[] playerSprites;

	[SerializeField]
	private AudioClip buySFX;
	[SerializeField]
	private AudioClip selectSFX;

	private bool isChanging;

	void Awake()
	{
		Instance = this;
		PlayerPrefs.SetInt ("Player0", 1);
		playerSprites = MenuController.Instance.playerSprites;
		Init ();
	}

	public void Open()
	{
		gameObject.SetActive (true);
		Refresh ();
	}

	public void Init()
	{
		PlayerPrefs.SetInt ("Bird0", 1);
		int[] prices = {
			0,500,600,700,800,900,1000,1100,1200,1300,1400,1500,1800
		};
		for (int i = 0 ; i < 10 ; i++)
		{
			GameObject holderChild = holder.GetChild (i).gameObject;
			players.Add (holderChild);
			GameObject lockObj = holderChild.transform.GetChild (2).gameObject;
			lockers.Add (lockObj);
			lockObj.GetComponentInChildren<TextMeshProUGUI> ().text = prices [i] + string.Empty;


			GameObject boxCondition = holderChild.transform.GetChild (3).gameObject;
			if (PlayerPrefs.GetInt ("Bird" + i, 0) == 0)
				boxCondition.SetActive (true);
		}
		for (int i = 10 ; i < holder.GetChildCount() - 2 ; i++)
		{
			GameObject holderChild = holder.GetChild (i).gameObject;
			players.Add (holderChild);
			GameObject lockObj = holderChild.transform.GetChild (2).gameObject;
			lockers.Add (lockObj);
		}
		for (int i = 0 ; i < players.Count ; i++)
		{
			if (PlayerPrefs.GetInt ("Player"+i, 0) == 1)
			{
				lockers [i].SetActive (false);
			}
			else
			{
				lockers[i].SetActive (true);
			}
		}
	}

	public void Refresh()
	{
		int index = PlayerPrefs.GetInt ("PlayerIndex", 0);
		for (int i = 0 ; i < players.Count ; i++)
		{
			if (PlayerPrefs.GetInt ("Player"+i, 0) == 1)
			{
				lockers [i].SetActive (false);
			}
			else
			{
				lockers[i].SetActive (true);
			}
		}

		MenuController.Instance.SetImage (index);
	}

	public void Buy(int index)
	{
		if (index >= 10)
		{   
			#if UNITY_ANDROID
			Support.Instance.Purchase ("HeroParrot_player" + index);
			#elif UNITY_IOS
			Support.Instance.Purchase ("HeroParrot_" + index);
			#endif
			return;
		}
		int currGold = PlayerPrefs.GetInt ("Coin", 0);
		int[] prices = {
			0,500,600,700,800,900,1000,1100,1200,1300,1400,1500,1800
		};
		int price = prices [index];
		if (PlayerPrefs.GetInt ("Bird"+index, 0) == 0)
		{
			MessageDialog.Instance.ShowMessage ("<size=50>This bird hasn't been unlocked yet");
			return;
		}
		if (currGold >= price)
		{

			PlayerPrefs.SetInt ("Player"+index, 1);
			PlayerPrefs.SetInt ("Coin", currGold - price);
			MenuController.Instance.UpdateAllCoinBoard (PlayerPrefs.GetInt ("Coin", 0));
			Refresh ();
			FBManager.Instance.LogPurchaseBird (index);
		}
		else
			MessageDialog.Instance.ShowMessage ("<size=50>You dont have enough <sprite=2>");
	}

	public void OnPurchase(string id)
	{
		SFXPlayer.Instance.PlaySFX (buySFX, 1);
		MessageDialog.Instance.ShowMessage ("<size=70>Thank you\n<size=50>A new bird has been added to your collection");
		#if UNITY_ANDROID
		int birdIndex = int.Parse (id [17] + string.Empty + id[18]);
		Debug.Log(id+"  "+birdIndex);
		#elif UNITY_IOS
		int birdIndex = int.Parse (id [11] + string.Empty + id[12]);
		#endif
		FBManager.Instance.LogPurchaseBird (birdIndex);
		Debug.Log ("BUY BIRD " + birdIndex);
		PlayerPrefs.SetInt ("Player" + birdIndex, 1);
		Select (birdIndex);
		Refresh ();
	}

	public void Select(int index)
	{
		SFXPlayer.Instance.PlaySFX (selectSFX, 0.8f);
		PlayerPrefs.SetInt ("PlayerIndex", index);
		PlayerPrefs.SetInt ("EndlessPlayerIndex", index);
		MenuController.Instance.SetImage (index);
	}

	private IEnumerator ToPos(Vector3 to)
	{
		isChanging = true;
		while (Mathf.Abs(container.localPosition.x - to.x) > 0.1f)
		{
			container.localPosition = Vector3.Lerp (container.localPosition, to, 0.25f);
			yield return null;
		}
		container.localPosition = to;
		isChanging = false;
	}

	public void Next()
	{
		if(isChanging)
			return;
		StartCoroutine (ToPos(new Vector3(-767, 0, 0)));
	}

	public void Previous()
	{
		if (isChanging)
			return;
		StartCoroutine (ToPos(new Vector3(0, 0, 0)));
	}

	void OnDisable()
	{
		container.localPosition = Vector3.zero;
		isChanging = false;
	}

	void Close()
	{
		gameObject.SetActive (false);
	}

}
