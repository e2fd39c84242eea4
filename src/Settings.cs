/*
 * Stores the sound toggle in the PlayerPrefs key Sound (1 on, 0 off) and applies it by pausing
 * AudioListener. Also shows and hides the reset confirmation panel, forwards restore to Support,
 * and wipes all saved data before reloading the first scene.
 */
using UnityEngine;

public class Settings : MonoBehaviour {

	public GameObject selected_sfx , selected_reset;
	public GameObject resetPanel;
	[HideInInspector] public bool isMute;

	void Awake()
	{
		Init ();
	}

	void Close()
	{
		gameObject.SetActive (false);
	}

	private void Init()
	{
		// A missing key defaults to 1, so sound starts on after a fresh install.
		if (PlayerPrefs.GetInt ("Sound", 1) == 1)
		{
			isMute = false;
			selected_sfx.SetActive (true);
			AudioListener.pause = false;
		}
		else
		{
			isMute = true;
			selected_sfx.SetActive (false);
			AudioListener.pause = true;
		}
	}

	public void Sound()
	{
		if (isMute)
		{
			isMute = false;
			selected_sfx.SetActive (true);
			PlayerPrefs.SetInt ("Sound", 1);
			AudioListener.pause = false;
		}
		else
		{
			isMute = true;
			selected_sfx.SetActive (false);
			PlayerPrefs.SetInt ("Sound", 0);
			AudioListener.pause = true;
		}
	}

	public void ResetClick()
	{
		selected_reset.SetActive (true);
		resetPanel.SetActive (true);
	}

	public void Restore()
	{
		Support.Instance.Restore ();
	}


	public void WipeData()
	{
		// Every key is cleared, Sound included, so the reloaded scene comes back with sound on.
		PlayerPrefs.DeleteAll ();
		Restart ();
	}

	public void WipeCancel()
	{
		selected_reset.SetActive (false);
		resetPanel.SetActive (false);
	}

	public void Restart()
	{
        Application.LoadLevel(0);
	}

}
