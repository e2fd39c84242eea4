/*
 * Shows the Play Store button on start and hides its own object through Deactive.
 */
using UnityEngine;

public class RateController : MonoBehaviour {

	[SerializeField]
	private GameObject playStoreBtn;
	[SerializeField]
	private GameObject appStoreBtn;

	// Use this for initialization
	void Start () {
		
		playStoreBtn.SetActive (true);
	}

	void Deactive()
	{
		gameObject.SetActive (false);
	}
}
