/*
 * Plays rain and darkens the ambient light at start, then repeats a lightning flash: thunder, a
 * climb of the ambient grey, a second thunder at the peak, a fade back, and a 2-second wait. Each
 * cycle ends by calling Active, which starts a fresh coroutine. The two flamethrower methods play
 * their particle systems.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scene3_Trigger : MonoBehaviour {

	[SerializeField]
	private AudioClip[] thunderSFX;
	[SerializeField]
	private Light light1;
	[SerializeField]
	private AudioSource rainSFX;
	[SerializeField]
	private ParticleSystem ftc;
	[SerializeField]
	private ParticleSystem ftc2;

	// Use this for initialization
	void Start () {
		rainSFX.Play ();
		float a = 0;
		Color thisColor = new Color(a, a, a);
		RenderSettings.ambientSkyColor = thisColor;
		RenderSettings.ambientGroundColor = thisColor;
		RenderSettings.ambientEquatorColor = thisColor;
		StartCoroutine (Light ());
	}

	/// <summary>
	/// Public, so an outside call starts a second flash chain that runs alongside the one Start
	/// began.
	/// </summary>
	public void Active()
	{
		StartCoroutine (Light ());
	}

	public void ActiveFlameThower()
	{
		ftc.Play ();
	}

	public void ActiveFlameThower2()
	{
		ftc2.Play ();
	}

	private IEnumerator Light()
	{
		float counter = 0;
		SFXPlayer.Instance.PlaySFX (thunderSFX [Random.RandomRange (0, thunderSFX.Length)], 1);

		counter = 0;
		bool change = false;
		while (true)
		{
			if (change == false)
			{
				// At 25 per frame, colours are set for 0 through 200, and this check fires at 225.
				if (counter > 200)
				{
					change = true;
					SFXPlayer.Instance.PlaySFX (thunderSFX[Random.RandomRange (0, thunderSFX.Length)], 1);
					yield return new WaitForSeconds (Random.Range(0.1f, 0.8f));
					continue;
				}
				var thisColor = new Color(counter / 255.0f, counter / 255.0f, counter / 255.0f);
				RenderSettings.ambientSkyColor = thisColor;
				RenderSettings.ambientGroundColor = thisColor;
				RenderSettings.ambientEquatorColor = thisColor;
				counter += 25;
			}
			else
			{
				// From 225, steps of 2.5 take 90 frames to reach 0, and one more ends the loop.
				if (counter < 0)
					break;
				var thisColor = new Color(counter / 255.0f, counter / 255.0f, counter / 255.0f);
				RenderSettings.ambientSkyColor = thisColor;
				RenderSettings.ambientGroundColor = thisColor;
				RenderSettings.ambientEquatorColor = thisColor;
				counter -= 2.5f; // 2.5f
			}
			yield return null;
		}

		yield return new WaitForSeconds (2);
		// StartCoroutine returns at the new coroutine's first yield, so this one finishes instead
		// of nesting deeper each cycle.
		Active ();
	}
}
