/*
 * Shakes the camera by jittering its local x and y around a fixed z of -10 while a countdown runs,
 * then eases it back to rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{

	public static CameraShake Instance { get; set; }

	private Transform _transform;

	private float power;
	private float timer;

	private Vector3 pos = Vector3.zero;

	private bool isActivated;
	void Start()
	{
		Instance = this;
		_transform = transform;
	}

	public void Shake(float power, float timer)
	{
		isActivated = true;
		// A shorter request never cuts a running shake short, but its power always replaces the
		// current power.
		if (timer > this.timer)
		{
			this.power = power;
			this.timer = timer;
		}
		else
		{
			this.power = power;
		}
	}

	IEnumerator LerpToPos()
	{
		float timer = 0.1f;
		while (timer > 0)
		{
			_transform.localPosition = Vector3.Lerp(_transform.localPosition, new Vector3(0, 0, -10), 0.1f);
			timer -= Time.deltaTime;
			yield return null;
		}
		_transform.localPosition = new Vector3(0, 0, -10);
	}
	void Update()
	{
		if (isActivated)
		{
			if (timer > 0f)
			{
				pos.x = Random.insideUnitSphere.x * power;
				pos.y = Random.insideUnitSphere.y * power;
				pos.z = -10;

				_transform.localPosition = pos;

				timer -= Time.deltaTime;
				// In the last half second, power decays by 0.5 per second so the shake fades out.
				if (timer < 0.5f)
				{
					power -= 0.5f * Time.deltaTime;
				}
			}
			else
			{
				isActivated = false;
				StartCoroutine(LerpToPos());
			}
		}
	}
}
