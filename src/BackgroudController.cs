/*
 * Keeps gears turning and plays a wind-up burst on Spin. Spin plays a random clip, then gear 0
 * spins and grows, together with the text, until its summed rotation passes 60 degrees, and
 * shrinks back to its starting scale afterwards. The other gears jump to speed 3 and slow back
 * down.
 */
using UnityEngine;

public class BackGroudController : MonoBehaviour {

	Vector3 vel;
	public Transform[] _transformGear;
	public static BackGroudController Instance { get; set; }

	[SerializeField] Transform text;

	float scale;
	void Start () {
		Instance = this;
		// Field initializers run before Start, so vel.z takes the initial 0.2.
		vel.z = rotateSpeed;
		// The starting scale is kept so that the shrink phase knows where to stop.
		scale = _transformGear[0].localScale.x;
	}

	[SerializeField] AudioClip[] windUpSFX;
	bool isSpinning;
	float rotateSpeed = 0.2f;

	Vector3 velGear0;
	float delta;
	float degreeGear0 = 0;

	public void Spin() {
		SFXPlayer.Instance.PlaySFX(windUpSFX[Random.Range(0, windUpSFX.Length)], 0.2f);
		rotateSpeed = 3;
		delta = 0;
		degreeGear0 = 0;
		deltaGear0 = 0;
		velGear0.z = 3f;
		isSpinning = true;
	}

	float deltaGear0 = 0;
	float timer = 0;


	void Update () {

		if (Time.timeScale == 0) {
			return;
		}

		// Growth phase: speed climbs from 3 by 0.1 per frame, so deltaGear0 goes 3.1, 6.3, 9.6…
		// and passes 60 on the 16th frame, with gear 0 about 0.16 larger. Before any Spin
		// velGear0.z is 0, so neither branch runs.
		if (deltaGear0 < 60 && velGear0.z != 0) {
			velGear0.z += 0.1f;
			_transformGear[0].localEulerAngles += velGear0;
			_transformGear[0].localScale += new Vector3(0.01f, 0.01f);
			if(text != null) { 
				text.localScale += new Vector3(0.01f, 0.01f);
			}
			 
			deltaGear0 += velGear0.z;
			timer += Time.deltaTime;
		}
		else if (deltaGear0 >= 30) {
			timer = 0;
			velGear0.z = 0;
			// Shrinks by 0.025 per frame while above the start scale, so it can end up to 0.025
			// below it.
			if (_transformGear[0].localScale.x > scale) { 
				_transformGear[0].localScale -= new Vector3(0.025f, 0.025f);
				if (text != null) {
					text.localScale -= new Vector3(0.025f, 0.025f);
				}
			}
		}

		// rotateSpeed falls from 3 by 0, 0.005, 0.01… per frame, dropping under 0.2 after 34
		// frames at about 0.195, and that value is kept from then on.
		if (rotateSpeed > .2f) {
			rotateSpeed -= delta;
			delta += 0.005f;
			vel.z = rotateSpeed;
		}
		for (int i = 1; i < _transformGear.Length; i++) {
			_transformGear[i].localEulerAngles += vel;
		}
	}
}
