/*
 * Fires a spear at a target. Start records the target's local position and hides it, and OnEnable
 * hides the spear and resets it. Shoot waits for the delay, plays a sound, shakes the camera, then
 * slides the spear in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpearShooter : MonoBehaviour {

	[SerializeField]
	private Transform spear;
	[SerializeField]
	private Transform target;
	private Vector3 targetPos;

	[SerializeField]
	private AudioClip spearSFX;
	[SerializeField]
	private float delay;

	void Start () {
		target.gameObject.SetActive (false);
		targetPos = target.localPosition;
	}

	void OnEnable()
	{
		spear.gameObject.SetActive (false);
		spear.localPosition = new Vector3 (1.65f, 0);
		spear.GetChild (0).GetComponent<BoxCollider2D> ().enabled = true;
	}

	public void Shoot()
	{
		StartCoroutine (Shooting ());
	}

	private IEnumerator Shooting()
	{
		yield return new WaitForSeconds (delay);
		SFXPlayer.Instance.PlaySFX (spearSFX, 0.8f);
		CameraShake.Instance.Shake (0.05f, 0.1f);
		spear.gameObject.SetActive (true);
		// MoveTowards moves at most 3 units per frame; within 0.1 the spear snaps to the target
		// and the child's collider is turned off until the next OnEnable.
		while (Vector3.Distance (spear.localPosition, targetPos) > 0.1f)
		{
			spear.localPosition = Vector3.MoveTowards (spear.localPosition, targetPos, 3);
			yield return null;
		}
		spear.localPosition = targetPos;
		spear.GetChild (0).GetComponent<BoxCollider2D> ().enabled = false;
	}

}
