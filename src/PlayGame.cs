using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game services sign-in (leaderboards). MenuController calls Login once the connection check passes.
/// </summary>
public class PlayGame : MonoBehaviour {
	public static PlayGame Instance { get; set; }

	private void Awake() {
		Instance = this;
	}

	public void Login() {
		if (Social.localUser.authenticated) {
			return;
		}
		Social.localUser.Authenticate(success => {
			Debug.Log("PLAY GAME LOGIN " + (success ? "OK" : "REFUSED"));
		});
	}
}
