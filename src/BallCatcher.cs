/*
 * When an object whose tag contains "Ball" leaves the trigger, deactivates it and starts the
 * launcher's LightOn with the digit at tag index 4.
 */
using UnityEngine;

public class BallCatcher : MonoBehaviour {
 
	// Use this for initialization
	void Start () {
		
	}

	private void OnTriggerExit2D(Collider2D collision) {
		string s = collision.gameObject.tag;
		if (s.Contains("Ball")) {
			collision.gameObject.active = false;
			
			StartCoroutine(MiniGameEagleAttack_Launcher.Instance.LightOn(int.Parse(s[4].ToString())));
		}
	}
}
