/*
 * Laser hazard that starts hidden with its collider off. Active places it at a local y, plays the
 * charge sound, fires the "Active" trigger and schedules a camera shake. The particle toggles and
 * Deactive take no direct callers and are reached by name.
 */
using UnityEngine;

public class BigLaserController : MonoBehaviour {

	Transform _transform;
	[SerializeField] SpriteRenderer laserSR;
	[SerializeField] AudioClip chargeSFX;

	public static BigLaserController Instance { get; set; }
	BoxCollider2D damageZone;
	[SerializeField] float chargeTime = 2f;
	[SerializeField] float activeTime = 3f;
	Animator ani;

	[SerializeField] ParticleSystem[] ps;
	void Start () {
		Instance = this;
		ani = GetComponent<Animator>();
		_transform = transform;
		damageZone = GetComponent<BoxCollider2D>();
		damageZone.enabled = false;
		gameObject.active = false;
	}

	void Deactive() {
		gameObject.active = false;
	}

	public void Active(float pos) {
		// Ignores Active while the laser is already showing, so a second call cannot restart the
		// charge or the shake.
		if (gameObject.active){
			return;
		}
		gameObject.active = true;
		_transform.localPosition = new Vector3(0, pos);
		SFXPlayer.Instance.PlaySFX(chargeSFX, 1f);
		ani.SetTrigger("Active");
		// The shake at 1.8 s, about 2.3 s long, is timed to the "Active" animation; the collider
		// and particles are toggled by animation events.
		Invoke("Shake", 1.8f);
	}

	void Shake() {
		CameraShake.Instance.Shake(.1f, 2.3f);
	}

	/// <summary>
	/// index must be within the ps array.
	/// </summary>
	void ActiveParticle(int index) {
		ps[index].Play();
	}

	void DeactiveParticle(int index) {
		ps[index].Stop();
	}
	 
}
