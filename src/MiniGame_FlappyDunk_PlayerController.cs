/*
 * Player bird of the flappy mini-game. Start loads the chosen skin, and Active runs Ready, which
 * shrinks the bird to scale 1, applies any bird effect and turns physics on. Each frame
 * Accelerating and Move set the speed, and a press flaps. Spike contact runs Dead and then DeadFX,
 * which calls GameOver after 1.8 s unless Resurect has restored the bird meanwhile; Resurect moves
 * it 5 units back and waits before physics resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniGame_FlappyDunk_PlayerController : MonoBehaviour {

	Rigidbody2D rb;
	Transform _transform;
	float velX = 125;
	Vector3 velocity = Vector3.zero;
	float moveSensitivity = 0.5f;

	Transform currentParent;

	float velY;

	[SerializeField] SpriteRenderer sr;
	public static MiniGame_FlappyDunk_PlayerController Instance { get; set; }
	bool isActivated;
	[SerializeField] Sprite[] deadSprites;
	[SerializeField] Sprite[] playerSprites;
	[SerializeField] Sprite[] flapSprites;
	Sprite flapSprite, normalSprite;
	int index;
	// This run's bird effect, kept when Ready clears a trial's CurrentBirdEffect.
	int currentEffect = -1;
	 
	[SerializeField] ParticleSystem blowPS;
	Camera cam;

	[SerializeField] AudioClip flapSFX, deadSFX, deadSFX2, hitSFX, passSFX;

	/// <summary>
	/// Any failure, e.g. a PlayerIndex beyond the sprite arrays, reloads the "Game" scene.
	/// </summary>
	void Start () {
		try { 
		cam = Camera.main;
		Instance = this;
		_transform = transform;

		currentParent = _transform.parent;
		rb = GetComponent<Rigidbody2D>();
		rb.isKinematic = true;

		   
			index = PlayerPrefs.GetInt("PlayerIndex", 0);
		sr.sprite = playerSprites[index];
		flapSprite = flapSprites[index];
		normalSprite = sr.sprite;
		SetSideScroll();
		} catch {
			Debug.Log("ERROR PLAYER CONTROLLER");
			Application.LoadLevel("Game");
		}

		Debug.Log("PLAYER CONTROLLER");
	}
	bool isSideScroll;
	/// <summary>
	/// Start always calls this, so the bird begins at velX 50 with acceleration on.
	/// </summary>
	public void SetSideScroll() {
		isSideScroll = true;
		velX = 50;
		SetAccelerate(true);
		 
	}

	public void SetAccelerate(bool can) {
		canAcclerate  = can;
	}

	public Vector3 GetPosition() {
		return _transform.position;
	}

	bool isInvinsibled;
	bool canAcclerate;
	public void Active() {
		
		StartCoroutine(Ready());
	}

	[SerializeField] ParticleSystem[] effectPS, effectPS2;
	IEnumerator Ready() {
		yield return new WaitForSeconds(0.3f);
		float vel = 0;
		if(index >= 10) {
			isInvinsibled = true;
		}
		// The shrink speeds up by 0.005 per frame while the angle eases to zero; a scale at or
		// below 1 skips the loop.
		while(_transform.localScale.x > 1) {
			_transform.localScale -= new Vector3(vel, vel);
			vel += 0.005f;
			_transform.localEulerAngles = Vector3.Lerp(_transform.localEulerAngles, Vector3.zero, 0.1f);
			yield return null;
		}
		currentEffect = PlayerPrefs.GetInt("CurrentBirdEffect", -1);

		// A trial effect lasts one run: it is cleared here, so CurrentBirdEffect is -1 on the next
		// run, while currentEffect still holds this run's value and its particles play until death.
		if(PlayerPrefs.GetInt("IsUsingTrial", 0) == 1) {
			PlayerPrefs.SetInt("IsUsingTrial", 0);
			PlayerPrefs.SetInt("CurrentBirdEffect", -1);
			PlayerPrefs.SetInt("BirdEffect" + currentEffect, 0);
			PlayerPrefs.SetInt("EffectFreeTrial" + currentEffect, -1);
		}

		if (PlayerPrefs.GetInt("BirdEffectTrial", 0) == 0) {
			PlayerPrefs.SetInt("BirdEffectTrial", -1);
		}
  
		
		// currentEffect indexes effectPS; an effectPS2 entry may be null and is then skipped.
		if(currentEffect != -1) {
			effectPS[currentEffect].Play();
			if(effectPS2[currentEffect] != null) {
				effectPS2[currentEffect].Play();
			}
		}

		_transform.localScale = Vector3.one;
		_transform.localEulerAngles = Vector3.zero;
		rb.isKinematic = false;
		isActivated = true;

	}

	float timer = .5f;

	// Update is called once per frame
	void Update () {
		if (Time.timeScale == 0) {
			return;
		}
			
		if (!isActivated) {
			return;
		}

		Accelerating();
		Move();
		
		if (Input.GetButtonDown("Fire1")|| Input.GetKeyDown("space")) {
			Flap();
		}
		
	}

	int accelerateSpeed = 0;
	Vector3 mousePos;

	Vector3 begin, toPos;
	float delta;
	bool isHolding;

	void Move() {
		
		// velX 50 gives 0.825 units/s sideways; upward speed is capped at 5 and falling speed is
		// not limited.
		velocity.x = velX * .0165f;
		velocity.y = Mathf.Min(rb.velocity.y, 5);
		rb.velocity = velocity;
		
	}
	
	/// <summary>
	/// After a flap sets 140, the counter drops by 2 each frame: 52 frames of +10 (capped at 175)
	/// and then 18 frames of -5, so from 50 the speed hits 175 and settles at 85.
	/// </summary>
	void Accelerating() {
		if (accelerateSpeed > 0) {
			accelerateSpeed -= 2;
			if (accelerateSpeed > 35) {
				velX += 10;
				velX = Mathf.Min(velX, 175);
			}
			else {
				velX -= 5;
				velX = Mathf.Max(velX, 0);
			}
		}
	}

	void Flap() {
		
		SFXPlayer.Instance.PlaySFX(flapSFX, 0.05f);
		Vector3 addForceTop = new Vector3(0, 17);
		if (canAcclerate) {
			accelerateSpeed = 140;
		}
		
		rb.AddForce(addForceTop, ForceMode2D.Impulse);
		
		// The flag keeps flap animations from overlapping; the flap and normal sprites alternate
		// four times, 0.1 s apart.
		if (!isFlapping) {
			isFlapping = true;
			StartCoroutine(FlapAnimation());
		}
	}
	bool isFlapping;
	IEnumerator FlapAnimation() {
		for (int i = 0; i < 4; i++) {
			if (!isActivated) {
				break;
			}
			if (i % 2 == 0) {
				sr.sprite = flapSprite;
			}
			else {
				sr.sprite = normalSprite;
			}
			yield return new WaitForSeconds(0.1f);
		}
		isFlapping = false;
		// A bird that died mid-animation keeps the dead sprite.
		if (isActivated) {
			sr.sprite = normalSprite;
		}
		else {
			sr.sprite = deadSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
		}
	}
	void DoneFlap() {
		sr.sprite = normalSprite;
	}

	/// <summary>
	/// Setting isActivated here makes a pending DeadFX skip its game over. The bird and the camera
	/// both step 5 units left, y resets to 0, and physics stays off until WaitForActive.
	/// </summary>
	public void Resurect() {
		rb.simulated = false;
		sr.enabled = true;
		_transform.SetParent(currentParent);
		if (currentEffect != -1) {
			effectPS[currentEffect].Play();
			if (effectPS2[currentEffect] != null) {
				effectPS2[currentEffect].Play();
			}
		}
		isActivated = true;
		_transform.localEulerAngles = Vector3.zero;
		lastPosBeforeDie.y = 0;
		lastPosBeforeDie.x -= 5;
		MiniGame_FlappyDunk_CameraFlow.Instance.transform.position -= new Vector3(5, 0);
		_transform.position = lastPosBeforeDie;
		rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		rb.velocity = Vector2.zero;
		GetComponent<CircleCollider2D>().enabled = true;
		sr.sprite = playerSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];

		StartCoroutine(WaitForActive());
	}
	IEnumerator WaitForActive() {
		yield return new WaitForSeconds(1f);
		// GetButtonDown is only true on the frame of a press, so this waits out a press on that
		// exact frame.
		while (Input.GetButtonDown("Fire1")) {
			yield return null;
		}
		MiniGame_FlappyDunk_CameraFlow.Instance.Active();
		rb.simulated = true;
	}

	bool canKill = true;

	private void OnCollisionEnter2D(Collision2D collision) {

		if (!isActivated) {
			return;
		}
		if (canKill) {
			if (collision.gameObject.CompareTag("Spike") || collision.gameObject.CompareTag("Spike2")) {
				Dead();
			}
		}
		
	}

	void ResetKill() {
		canKill = true;
	}

	private void OnTriggerEnter2D(Collider2D collision) {

		if (!isActivated) {
			return;
		}
		
		// "Step" counts a pass and "Heart" is collected; only other triggers can kill.
		if (collision.CompareTag("Step")) {

			MiniGame_FlappyDunk_BlockGenerator.Instance.Pass();
			SFXPlayer.Instance.PlaySFX(passSFX, 1);
		}
		else if (collision.CompareTag("Heart")) {
			collision.gameObject.active = false;
			MiniGame_FlappyDunk_GameController.Instance.CollectConcrate();
			SFXPlayer.Instance.PlaySFX(passSFX, 1);
		} else if (canKill) {
			if (collision.gameObject.CompareTag("Spike") || collision.gameObject.CompareTag("Spike2")) {
				Dead();
			}
		}
	}

	Vector3 lastPosBeforeDie;

	/// <summary>
	/// StartCoroutine runs DeadFX up to its first yield at once, so isActivated is already false
	/// when this returns and a second hit is ignored.
	/// </summary>
	public void Dead() {
		if (!isActivated) {
			return;
		}
		rb.constraints = RigidbodyConstraints2D.None;
		rb.AddForceAtPosition(new Vector3(0, .5f), _transform.position + new Vector3(Random.RandomRange(-1f, 1f), Random.RandomRange(-1f, 1f)), ForceMode2D.Impulse);
		StartCoroutine(DeadFX());
	}

	IEnumerator DeadFX() {
		CameraShake.Instance.Shake(0.1f, 0.35f);
		MiniGame_FlappyDunk_CameraFlow.Instance.Deactive();
		SFXPlayer.Instance.PlaySFX(deadSFX, 0.8f);
		isActivated = false;
		rb.constraints = RigidbodyConstraints2D.None;
		rb.AddForceAtPosition(new Vector3(0, 0.5f), _transform.position + new Vector3(Random.RandomRange(-1f, 1f), Random.RandomRange(-1f, 1f)), ForceMode2D.Impulse);
		sr.sprite = deadSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
		// Stored for Resurect, which restarts 5 units behind this point.
		lastPosBeforeDie = _transform.position;
		yield return new WaitForSeconds(1.8f);
		// A Resurect during the 1.8 s wait sets isActivated again, so the run continues without a
		// game over.
		if (isActivated) {
			yield break;
		}
		sr.enabled = false;
		EffectController.Instance.BlowEffect4(_transform.position);
		MiniGame_FlappyDunk_GameController.Instance.GameOver();
		if (currentEffect != -1) {
			effectPS[currentEffect].Stop();
			if (effectPS2[currentEffect] != null) {
				effectPS2[currentEffect].Stop();
			}
		}
		Color c = new Color(1, 1, 1, 1);
		Color c2 = new Color(1, 1, 1, 0);
		
	}
}
