/*
 * Runs a storm. Active starts a coroutine that blacks out the ambient light, plays thunder, fades
 * in a light and rain, then flashes the ambient grey forever with a thunder clap at the start and
 * at the peak of each flash. Thunder goes through SFXPlayer.Instance, so that component must
 * already have started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scene1_c2_Trigger : MonoBehaviour {

	[SerializeField]
	private AudioClip[] thunderSFX;
	[SerializeField]
	private Light light1;
	[SerializeField]
	private AudioSource rainSFX;

	// Use this for initialization
	void Start () {
	}

	public void Active()
	{
		StartCoroutine (Light ());
	}

	private IEnumerator Light()
	{
		float brightness = 0;
		float a = 0;
		Color thisColor = new Color(a, a, a);
		RenderSettings.ambientSkyColor = thisColor;
		RenderSettings.ambientGroundColor = thisColor;
		RenderSettings.ambientEquatorColor = thisColor;
		// The int overload's upper bound is exclusive, so any clip can be picked; an empty array
		// makes index 0 throw.
		SFXPlayer.Instance.PlaySFX (thunderSFX[Random.RandomRange (0, thunderSFX.Length)], 1);
		yield return new WaitForSeconds (2);
		light1.enabled = true;
		light1.intensity = 0;
		rainSFX.Play ();
		rainSFX.volume = 0;
		// The light gains 0.02 per frame, so it reaches 2 in about 100 frames; the rain gains
		// 0.005 per frame and stops at its 0.4 cap after 80 frames.
		while (light1.intensity < 2)
		{
			light1.intensity += 0.02f;
			rainSFX.volume += 0.005f;
			rainSFX.volume = Mathf.Min (0.4f, rainSFX.volume);
			yield return null;
		}
		yield return new WaitForSeconds (2);
		brightness = 0;
		bool change = false;
		while (true)
		{
			yield return new WaitForSeconds (2);
			SFXPlayer.Instance.PlaySFX (thunderSFX[Random.RandomRange (0, thunderSFX.Length)], 1);
			change = false;
			// The fade-down ends once brightness drops below zero, leaving it at -2.5, so later
			// flashes climb from -2.5 and peak at 217.5.
			while (true)
			{
				if (change == false)
				{
					// The flash climbs 20 per frame. After 200 the brightness is 220, a second thunder
					// plays, and the fade-down starts.
					if (brightness > 200)
					{
						change = true;
						SFXPlayer.Instance.PlaySFX (thunderSFX[Random.RandomRange (0, thunderSFX.Length)], 1);
						// This random pause holds the peak colour between the second thunder and
						// the fade.
						yield return new WaitForSeconds (Random.Range(0.1f, 0.8f));
						continue;
					}
					thisColor = new Color(brightness / 255.0f, brightness / 255.0f, brightness / 255.0f);
					RenderSettings.ambientSkyColor = thisColor;
					RenderSettings.ambientGroundColor = thisColor;
					RenderSettings.ambientEquatorColor = thisColor;
					brightness += 20; // 20
				}
				else
				{
					if (brightness < 0)
						break;
					thisColor = new Color(brightness / 255.0f, brightness / 255.0f, brightness / 255.0f);
					RenderSettings.ambientSkyColor = thisColor;
					RenderSettings.ambientGroundColor = thisColor;
					RenderSettings.ambientEquatorColor = thisColor;
					// From 220, steps of 2.5 take 88 frames to reach 0, and one more step breaks
					// out to the 2-second wait.
					brightness -= 2.5f; // 2.5f
				}
				yield return null;
			}
		}
	}
}
