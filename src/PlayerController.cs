/*
 * Drives the player bird in a Unity 2D game. Start reads the chosen skin, mode and chapter from
 * PlayerPrefs and keeps the body kinematic until Active runs Ready, which shrinks the bird to
 * scale one and then turns on physics and Update. Each frame Update bounces the bird off walls by
 * raycast, applies flap-driven acceleration and writes the result into the Rigidbody2D, which a
 * BirdFollow companion mirrors. Collisions and triggers lead to Dead, shields, boosters, coins,
 * stars or the level-end key, and the isActivated and isProtected flags gate most of these paths.
 * Resurect restores the bird after death, with a booster in modes 0 and 1 and a shield in modes
 * -1, 2 and 3.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Found in Start and left kinematic until Ready finishes, so gravity cannot move the bird
    /// during the intro shrink.
    /// </summary>
    private Rigidbody2D rb = null;
    private Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Horizontal speed whose sign is also the facing direction. Move multiplies it by 0.0165, so
    /// 125 gives a velocity.x of 2.0625. Its sign, computed as (int)(velX / |velX|), is passed to
    /// the follower and the spike generator.
    /// </summary>
    private float velX = 125;
    private Transform _transform = null;
    /// <summary>
    /// Parent captured in Start. Resurect puts the bird back under it after a spear death has
    /// reparented it.
    /// </summary>
    private Transform currentParent;
    private float velY;
    /// <summary>
    /// Used only while boosting: 0.5 × 500 gives a steering target speed of 250 before Move clamps
    /// it to ±10.
    /// </summary>
    private float moveSensitivity = 0.5f;
    [SerializeField]
    private SpriteRenderer sr;
    [SerializeField]
    private SpriteRenderer shieldSR;
    [SerializeField]
    private SpriteRenderer boosterSR;
    [SerializeField]
    private SpriteRenderer booster2SR;
    [SerializeField]
    private SpriteRenderer shield2SR;
    [SerializeField]
    private SpriteRenderer lightSR;
    /// <summary>
    /// Becomes true at the end of Ready and in Resurect, and false in DeadFX and on reaching the
    /// key. Update, the collision handler and the trigger handler do nothing while it is false, and
    /// the coroutines check it to stop early.
    /// </summary>
    private bool isActivated = false;
    /// <summary>
    /// Static handle assigned in Start. It refers to whichever controller started most recently.
    /// </summary>
    public static PlayerController Instance { set; get; }
    /// <summary>
    /// Set by the booster, the shield and Resurect. While it is true, Dead returns at once and
    /// spikes are smashed instead of killing.
    /// </summary>
    private bool isProtected = false;
    /// <summary>
    /// True only during the three-second thrust phase of Boost. During that phase Update skips Flap
    /// and Move steers by mouse drag.
    /// </summary>
    private bool isBoosting = false;
    private float timer = 0.5f;
    [SerializeField]
    private Sprite[] deadSprites;

    [SerializeField]
    private Sprite[] burntSprites;

    [SerializeField]
    private Sprite[] playerSprites;

    [SerializeField]
    private Sprite[] flapSprites;

    private Sprite flapSprite;

    private Sprite normalSprite;

    /// <summary>
    /// Skin index read from "PlayerPrefs.PlayerIndex". It selects the sprite sets; an index of 10
    /// or more starts each run with a one-hit shield, and index 5 never mirrors its scale when
    /// turning.
    /// </summary>
    private int index;

    [SerializeField]
    private ParticleSystem blowPS;

    /// <summary>
    /// Written by DeadFX. Resurect returns the bird here in modes -1, 2 and 3.
    /// </summary>
    Vector3 lastPosBeforeDie = new Vector3();

    private Camera cam;

    [SerializeField]
    private GameObject instruction;

    [SerializeField]
    private AudioClip flapSFX;

    [SerializeField]
    private AudioClip deadSFX;

    [SerializeField]
    private AudioClip deadSFX2;

    [SerializeField]
    private AudioClip boostSFX;

    [SerializeField]
    private AudioClip hitSFX;

    [SerializeField]
    private AudioClip collectSFX;

    [SerializeField]
    private AudioClip shieldSFX;
    [SerializeField]
    private AudioClip stompSFX;

    [SerializeField]
    private AudioClip springSFX;
    [SerializeField]
    private AudioClip deadBySlicerSFX;

    [SerializeField]
    private AudioClip deadByFireSFX;

    [SerializeField]
    private AudioClip deadBySpearSFX;

    /// <summary>
    /// One-hit protection granted in Ready. The first spike contact clears it instead of killing
    /// the bird.
    /// </summary>
    private bool isInvinsibled = false;
    /// <summary>
    /// Set by SetSideScroll. Once set, each Flap restarts accelerateCountdown.
    /// </summary>
    private bool canAcclerate = false;

    /// <summary>
    /// While set, Update casts for walls only when the camera is zoomed out.
    /// </summary>
    private bool isSideScroll = false;

    [SerializeField]
    private Transform light;

    /// <summary>
    /// Enabled for chapter 2 of mode -1 and for mode 1. Each frame the light then follows the bird.
    /// </summary>
    private bool isDarkMode = false;

    private bool hasFollower = false;

    /// <summary>
    /// Read from "PlayerPrefs.Mode" with a default of -1. Only mode -1 loads chapter and level, so
    /// in other modes both stay 0.
    /// </summary>
    private int mode;
    private int chapter;
    private int level;

    private BirdFollow birdFollower;

    [SerializeField]
    private ParticleSystem[] effectPS, effectPS2;
    // This run's bird effect, kept when Ready clears a trial's CurrentBirdEffect.
    private int currentEffect = -1;

    [SerializeField]
    private PhysicsMaterial2D nonFrictionMat;

    [SerializeField]
    private PhysicsMaterial2D frictionMat;

    private void Start()
    {
        // Any exception during setup, such as a PlayerIndex beyond the sprite arrays, is logged
        // and the Game scene is reloaded.
        try
        {
            cam = Camera.main;
            Instance = this;
            _transform = transform;

            currentParent = _transform.parent;
            rb = GetComponent<Rigidbody2D>();
            rb.isKinematic = true;

            index = PlayerPrefs.GetInt("PlayerIndex", 0);
            sr.sprite = playerSprites[index];
            flapSprite = flapSprites[index];
            // Captured after the skin is applied, so FlapAnimation and Resurect-era swaps have the
            // resting sprite to return to.
            normalSprite = sr.sprite;

            mode = PlayerPrefs.GetInt("Mode", -1);

            if (mode == -1)
            {
                chapter = PlayerPrefs.GetInt("Chapter", 1);
                level = PlayerPrefs.GetInt("Level", 1);
                if (chapter == 2)
                {

                    isDarkMode = true;
                }
                if (chapter == 4)
                {
                    SetSideScroll();
                }
            }

            if (mode == 1)
            {
                isDarkMode = true;
            }
        }
        catch
        {
            Debug.Log("ERROR PLAYER CONTROLLER");
            Application.LoadLevel("Game");
        }

        Debug.Log("PLAYER CONTROLLER");
    }

    public void SetSideScroll()
    {
        // Slows the bird to 50 and swaps the collider to the friction material. Because
        // acceleration is enabled, each flap then gives a temporary speed burst through
        // Accelerating.
        isSideScroll = true;
        velX = 50;
        GetComponent<BoxCollider2D>().sharedMaterial = frictionMat;
        SetAccelerate(true);
    }

    public void SetAccelerate(bool can)
    {
        canAcclerate = can;
    }

    public Vector3 GetPosition()
    {
        return _transform.position;
    }

    /// <summary>
    /// The follower receives the bird's position, body and velocity, plus the facing sign +1 or -1
    /// taken from velX.
    /// </summary>
    public void ActiveFollower(BirdFollow birdFollow)
    {
        hasFollower = true;
        birdFollower = birdFollow;

        birdFollower.Active(_transform.position, rb, rb.velocity, (int)(velX / Mathf.Abs(velX)));
    }

    /// <summary>
    /// Must be called to start play. Until Ready completes, the bird ignores input and contacts.
    /// </summary>
    public void Active()
    {
        StartCoroutine(Ready());
    }

    IEnumerator Ready()
    {
        // After a 0.3 s pause the bird shrinks with accelerating steps: vel grows by 0.005 per
        // frame, so the frames subtract 0, 0.005, 0.01 and so on. Starting from scale 2, about 21
        // frames pass before x drops to 1 or below.
        yield return new WaitForSeconds(0.3f);

        float vel = 0;

        if (index >= 10)
        {
            isInvinsibled = true;
            shield2SR.enabled = true;
        }

        while (_transform.localScale.x > 1)
        {
            // An invincible skin blinks its second shield every frame while shrinking.
            if (isInvinsibled)
            {
                if (shield2SR.enabled)
                {
                    shield2SR.enabled = false;
                }
                else
                {
                    shield2SR.enabled = true;
                }
            }
            _transform.localScale -= (new Vector3(vel, vel));
            vel += 0.005f;
            _transform.localEulerAngles = Vector3.Lerp(_transform.localEulerAngles, Vector3.zero, 0.1f);

            yield return null;
        }

        // Leaves the shield visible once the blinking ends.
        if (isInvinsibled)
        {
            shield2SR.enabled = true;
        }


        // The current effect is read before the trial keys are cleared. A trial effect still plays
        // (and stops at death) this run but is removed for the next one.
        currentEffect = PlayerPrefs.GetInt("CurrentBirdEffect", -1);
        if (PlayerPrefs.GetInt("IsUsingTrial", 0) == 1)
        {
            PlayerPrefs.SetInt("IsUsingTrial", 0);
            PlayerPrefs.SetInt("CurrentBirdEffect", -1);
            PlayerPrefs.SetInt("BirdEffect" + currentEffect, 0);
            PlayerPrefs.SetInt("EffectFreeTrial" + currentEffect, -1);
        }

        if (PlayerPrefs.GetInt("BirdEffectTrial", 0) == 1)
        {
            PlayerPrefs.SetInt("BirdEffectTrial", -1);
        }

        // currentEffect indexes both particle arrays. Entries in effectPS2 may be null, so only
        // the second array is checked.
        if (currentEffect != -1)
        {

            effectPS[currentEffect].Play();

            if (effectPS2[currentEffect] != null)
            {
                effectPS2[currentEffect].Play();
            }

        }
        // Snaps scale and rotation to exact values, since the last shrink step usually overshoots
        // below one.
        _transform.localScale = Vector3.one;
        _transform.localEulerAngles = Vector3.zero;
        rb.isKinematic = false;
        isActivated = true;
    }

    void Update()
    {
        // Pausing by setting timeScale to 0 freezes all per-frame logic, including input.
        if (Time.timeScale == 0)
        {
            return;
        }
        if (!isActivated)
        {
            return;
        }

        if (isDarkMode)
        {
            LightMovement();
        }

        // When zoomed out, the wall check runs even in side-scroll mode and acceleration is
        // skipped.
        bool isZoomedOut = GameController.Instance.isZoomOut();

        if (!isSideScroll || isZoomedOut)
        {
            Raycast();
        }

        if (!isZoomedOut)
        {
            Accelerating();
        }
        Move();

        // Flaps are ignored while boosting because the same Fire1 press is used for steering in
        // Move.
        if (Input.GetButtonDown("Fire1") || Input.GetKeyDown("space"))
        {
            if (!isBoosting)
            {
                Flap();
            }
        }
    }

    void LightMovement()
    {
        // The light eases 45% of the remaining distance toward the bird each frame, at a fixed
        // depth of -0.92.
        Vector3 to = _transform.position;
        to.z = -0.92f;
        light.position = Vector3.Lerp(light.position, to, 0.45f);
    }

    void Raycast()
    {
        // Casts 0.4 units ahead along the sign of velX (the direction is normalised), hitting only
        // the "Wall" layer.
        RaycastHit2D hit = Physics2D.Raycast(_transform.position, new Vector2(1 * velX, 0), 0.4f, 1 << LayerMask.NameToLayer("Wall"));

        if (hit.collider != null)
        {
            GameController.Instance.UpdateScore();
            if (mode == 2 && canGenerateSpike)
            {
                // The sign passed is the negation of the pre-bounce direction, which is the
                // direction the bird moves in after the bounce.
                BlockGenerator.Instance.GenerateSpike(-(int)(velX / Mathf.Abs(velX)));
            }
            velX = -velX;
            // This test holds for every value, so each wall hit resets the speed to 125 with the
            // new sign. For example, a velX of 175 becomes -125.
            if ((velX != 125 || velX != -125))
            {
                velX = velX / Mathf.Abs(velX) * 125;
            }
            if (index != 5)
            {
                _transform.localScale = new Vector3(-_transform.localScale.x, 1, 1);
            }

        }
    }

    bool isHolding = false;

    Vector3 begin = new Vector3();
    Vector3 mousePos;
    Vector3 toPos;

    float delta = 0;


    void Move()
    {
        if (!isBoosting)
        {
            // Normal flight sets x fully from velX and keeps the body's own y, so gravity and flap
            // impulses carry over. Upward speed is capped at 5, while falling speed is left
            // unbounded.
            velocity.x = velX * 0.0165f;
            velocity.y = Mathf.Min(rb.velocity.y, 5);
        }
        else
        {
            if (Input.GetButtonDown("Fire1"))
            {
                begin = Input.mousePosition;
                begin = Camera.main.ScreenToWorldPoint(begin);
                // Records the horizontal offset between the touch point and the bird, so dragging
                // moves the bird relative to where the finger landed instead of snapping it under
                // the finger.
                delta = -(begin.x - _transform.position.x);
                isHolding = true;
            }
            else if (Input.GetButtonUp("Fire1"))
            {
                velocity.x = 0;
                isHolding = false;
            }

            if (isHolding)
            {
                mousePos = Input.mousePosition;
                mousePos = Camera.main.ScreenToWorldPoint(mousePos);

                mousePos.z = 10;

                mousePos.y = _transform.position.y;
                mousePos.x += delta;


                // Points toward the target at speed 250. The 32% lerp and the ±10 clamp then limit
                // it; for example, starting from 0, the first frame gives 80, which is clamped to
                // 10.
                toPos = (mousePos - _transform.position).normalized * moveSensitivity * 500;



                velocity = Vector3.LerpUnclamped(velocity, toPos, 0.32f);
                if (velocity.x >= 0)
                {
                    velocity.x = Mathf.Min(velocity.x, 10);
                }
                else
                {
                    velocity.x = Mathf.Max(velocity.x, -10);
                }
            }
            else
            {
                velocity.x = 0;
            }

            // While boosting, the bird rises at a constant 6, whatever gravity does.
            velocity.y = 6;

        }

        // Overwrites the body velocity every frame. Any horizontal push from physics is therefore
        // lost on the next frame.
        rb.velocity = velocity;

        if (birdFollower != null)
        {
            birdFollower.Set(_transform.position, velocity, (int)(velX / Mathf.Abs(velX)));
        }
    }


    private int accelerateCountdown = 0;

    void Accelerating()
    {
        // Flap sets the countdown to 140 and each frame removes 2. For the first 52 frames velX
        // gains 10, up to 175; for the next 18 frames it loses 5, down to 0. From 50, the speed
        // reaches 175 after 13 frames and ends at 85 when the countdown hits 0.
        if (accelerateCountdown > 0)
        {
            accelerateCountdown -= 2;
            if (accelerateCountdown > 35)
            {
                velX += 10;
                velX = Mathf.Min(velX, 175);
            }
            else
            {
                velX -= 5;
                velX = Mathf.Max(velX, 0);
            }
        }
    }

    private bool isFlapping = false;

    void Flap()
    {
        // Each flap adds an upward impulse of 10 to the current velocity instead of replacing it.
        // The isFlapping flag keeps only one animation coroutine running.
        SFXPlayer.Instance.PlaySFX(flapSFX, 0.05f);


        Vector3 to = new Vector3(0, 10);

        if (canAcclerate)
        {
            accelerateCountdown = 140;
        }

        rb.AddForce(to, ForceMode2D.Impulse);

        if (!isFlapping)
        {
            isFlapping = true;
            StartCoroutine(FlapAnimation());
        }
        if (hasFollower)
        {
            birdFollower.Fly();
        }

    }

    IEnumerator FlapAnimation()
    {
        // Alternates flap, normal, flap, normal at 0.1 s each. If the bird dies midway, the loop
        // stops and leaves the sprite that DeadFX set.
        for (int i = 0; i < 4; i++)
        {
            if (!isActivated)
            {
                isFlapping = false;
                yield break;
            }
            if (i % 2 == 0)
            {
                sr.sprite = flapSprite;
            }
            else
            {
                sr.sprite = normalSprite;
            }
            yield return new WaitForSeconds(0.1f);
        }
        isFlapping = false;
        if (isActivated)
        {
            sr.sprite = normalSprite;
        }
        else
        {
            // Covers a death during the final wait, where DeadFX's sprite has already been
            // overwritten by this loop.
            sr.sprite = deadSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
        }
    }

    void DoneFlap()
    {
        sr.sprite = normalSprite;
    }

    public void Resurect()
    {

        // Undoes the death state: the renderer is shown again, the collider gets the slippery
        // material back, physics resumes and a spear death's reparenting is reversed. The effects
        // that DeadFX stopped play again.
        sr.enabled = true;
        GetComponent<BoxCollider2D>().sharedMaterial = nonFrictionMat;
        rb.simulated = true;

        _transform.SetParent(currentParent);
        lightSR.gameObject.active = false;
        if (currentEffect != -1)
        {

            effectPS[currentEffect].Play();

            if (effectPS2[currentEffect] != null)
            {
                effectPS2[currentEffect].Play();
            }

        }
        // Modes 0 and 1 revive at the camera with a booster, and modes -1, 2 and 3 revive at the
        // death spot with a shield. For any other mode, isActivated stays false.
        if (mode == 0 || mode == 1)
        {
            isProtected = true;
            isActivated = true;

            _transform.localEulerAngles = Vector3.zero;
            _transform.position = CameraFlow.Instance.transform.position;
            // Dead cleared every constraint, so X is frozen here again and the body starts from
            // rest.
            rb.constraints = RigidbodyConstraints2D.FreezePositionX;
            rb.velocity = Vector2.zero;
            GetComponent<BoxCollider2D>().enabled = true;


            sr.sprite = playerSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
            ActiveBooster();
        }
        else if (mode == -1 || mode == 2 || mode == 3)
        {
            isProtected = true;
            isActivated = true;
            _transform.localEulerAngles = Vector3.zero;
            _transform.position = lastPosBeforeDie;

            rb.constraints = RigidbodyConstraints2D.FreezePositionX;
            rb.velocity = Vector2.zero;
            GetComponent<BoxCollider2D>().enabled = true;
            sr.sprite = playerSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
            ActiveShield();
        }

    }

    void ActiveBooster()
    {
        BlockGenerator.Instance.isBoosting = true;
        isProtected = true;
        // The body stays kinematic during the boost wind-up so the bird hangs in place. Boost
        // makes it dynamic again.
        rb.isKinematic = true;
        StartCoroutine(Boost());
    }

    void DeactiveBooster()
    {
        BlockGenerator.Instance.isBoosting = false;
        // Gives the block generator a height 20 units above the bird when the boost ends.
        BlockGenerator.Instance.rootItem = _transform.position.y + 20;
        CameraFlow.Instance.DeactiveBoostMode();
        isBoosting = false;
    }

    IEnumerator Boost()
    {
        SFXPlayer.Instance.PlaySFX(boostSFX, 1);

        CameraFlow.Instance.DeactiveSpike();
        Transform _transformSprite = sr.transform;
        float angle = 0;
        rb.velocity = Vector2.zero;
        CameraShake.Instance.Shake(0.03f, 1.2f);
        // Wind-up: over 90 frames the sprite tilts 1° per frame to 90° while the velocity is held
        // at zero.
        while (angle < 90)
        {
            rb.velocity = Vector2.zero;
            angle += 1;
            _transformSprite.localEulerAngles += new Vector3(0, 0, 1);
            yield return null;
        }
        instruction.active = true;
        CameraFlow.Instance.ActiveSpike();
        CameraFlow.Instance.ActiveBoostMode();
        EffectController.Instance.ActiveSpeedLine();
        rb.velocity = Vector2.zero;
        rb.isKinematic = false;
        isBoosting = true;
        CameraShake.Instance.Shake(0.1f, 3);
        // This local timer shadows the field of the same name and counts down the three-second
        // thrust phase.
        float timer = 3;

        Transform _transformBooster = boosterSR.transform;
        boosterSR.enabled = true;
        booster2SR.enabled = true;
        // The booster flame starts at zero. It grows 0.2 per frame up to 0.7 and shrinks in the
        // last 0.5 s.
        _transformBooster.localScale = Vector2.zero;

        while (timer > 0)
        {
            if (_transformBooster.localScale.x < 0.7f && timer >= 0.5f)
            {
                // Growing in 0.2 steps, the flame passes 0, 0.2, 0.4 and 0.6 and stops at 0.8, the
                // first value not under 0.7. In the last 0.5 s it shrinks by 0.1 per frame.
                _transformBooster.localScale += new Vector3(0.2f, 0.2f);
            }

            if (timer < 0.5f)
            {
                if (_transformBooster.localScale.x > 0)
                {
                    _transformBooster.localScale -= new Vector3(0.1f, 0.1f);
                }
            }

            timer -= Time.deltaTime;
            yield return null;
        }

        EffectController.Instance.DeactiveSpeedLine();
        instruction.active = false;
        boosterSR.enabled = false;
        booster2SR.enabled = false;
        angle = 90;

        // Tilts back 10° per frame over 9 frames, then sets the angle to exactly zero.
        while (angle > 0)
        {

            angle -= 10;
            _transformSprite.localEulerAngles -= new Vector3(0, 0, 10);
            yield return null;
        }
        _transformSprite.localEulerAngles = new Vector3(0, 0, 0);

        DeactiveBooster();

        // A one-second blink follows with isProtected still true, giving a grace period after the
        // boost.
        timer = 1;

        while (timer > 0)
        {
            if (sr.enabled)
            {
                sr.enabled = false;
            }
            else
            {
                sr.enabled = true;
            }
            timer -= Time.deltaTime;
            yield return null;
        }
        sr.enabled = true;
        isProtected = false;
        if (mode != -1)
        {
            BlockGenerator.Instance.ResetAllBlock();
        }

    }

    void ActiveShield()
    {
        // Mode 2 leaves the generator's boosting flag alone while the shield is up.
        if (mode != 2)
        {
            BlockGenerator.Instance.isBoosting = true;
        }
        shieldSR.enabled = true;
        // The second shield is hidden under the main shield and shown again in DeactiveShield.
        if (isInvinsibled)
        {
            shield2SR.enabled = false;
        }
        isProtected = true;
        StartCoroutine(ShieldUp());
    }

    void DeactiveShield()
    {
        BlockGenerator.Instance.isBoosting = false;
        if (mode != -1)
        {
            BlockGenerator.Instance.ResetAllBlock();
        }
        isProtected = false;
        shieldSR.enabled = false;
        if (isInvinsibled)
        {
            shield2SR.enabled = true;
        }
    }

    IEnumerator ShieldUp()
    {
        SFXPlayer.Instance.PlaySFX(shieldSFX, 1);
        CameraShake.Instance.Shake(0.1f, 0.3f);
        // Lasts 5 s. While the timer is 3 or more, the shield grows 0.1 per frame to about 0.5. It
        // then stays steady, and during the last second it blinks every frame.
        float timer = 5;

        Transform _transformShield = shieldSR.transform;
        _transformShield.localScale = Vector2.zero;

        while (timer > 0)
        {
            if (timer >= 3)
            {
                if (_transformShield.localScale.x < 0.5f)
                {
                    _transformShield.localScale += new Vector3(0.1f, 0.1f);
                }
            }
            else
            {
                if (timer < 1)
                {
                    if (shieldSR.enabled)
                    {
                        shieldSR.enabled = false;
                    }
                    else
                    {
                        shieldSR.enabled = true;
                    }
                }
            }
            timer -= Time.deltaTime;
            yield return null;
        }
        shieldSR.enabled = false;
        DeactiveShield();
    }

    /// <summary>
    /// The three flags are cooldowns reset by Invoke with method names as strings: 0.5 s for
    /// stomping, 1 s for spike generation and 0.5 s for killing. Renaming CanStomp,
    /// ResetGenerateSpike or ResetKill would stop the matching flag from ever resetting.
    /// </summary>
    private bool canStomp = true;
    private bool canGenerateSpike = true;
    private bool canKill = true;

    void CanStomp()
    {
        canStomp = true;
    }

    void ResetGenerateSpike()
    {
        canGenerateSpike = true;
    }

    void ResetKill()
    {
        canKill = true;
    }

    public void Dead(string name)
    {
        // Ignored if the bird is already dead or is protected. The random point gives the impulse
        // some torque so the body tumbles.
        if (!isActivated)
        {
            return;
        }
        if (isProtected)
        {
            return;
        }
        rb.constraints = RigidbodyConstraints2D.None;
        rb.AddForceAtPosition(new Vector3(0, 0.5f), (_transform.position + new Vector3(Random.RandomRange(-1.0f, 1.0f), Random.RandomRange(-1.0f, 1.0f))), ForceMode2D.Impulse);

        StartCoroutine(DeadFX(name));
    }

    public void Dead(string name, Transform parent)
    {
        if (!isActivated)
        {
            return;
        }
        if (isProtected)
        {
            return;
        }
        // A spear death stops physics and pins the bird at the spear's origin. Resurect later
        // restores the parent and turns simulation back on.
        rb.simulated = false;
        _transform.SetParent(parent);
        _transform.localPosition = Vector3.zero;

        StartCoroutine(DeadFX(name));
    }

    IEnumerator DeadFX(string name)
    {
        CameraShake.Instance.Shake(0.1f, 0.35f);
        bool isBurnt = false;
        // Checks run in order on substrings of the killer's name, and the first match wins.
        // "Collider" and "Laser" give the burnt sprite, and a laser death plays no sound.
        if (name.Contains("Block1") || name.Contains("Block2") || name.Contains("Block3") || name.Contains("Block6") || name.Contains("Block3"))
        {
            SFXPlayer.Instance.PlaySFX(deadBySlicerSFX, 1);
        }
        else if (name.Contains("Collider"))
        {
            isBurnt = true;
            SFXPlayer.Instance.PlaySFX(deadByFireSFX, 1);
        }
        else if (name.Contains("Spear"))
        {
            SFXPlayer.Instance.PlaySFX(deadBySpearSFX, 1);
        }
        else if (name.Contains("Laser"))
        {
            isBurnt = true;
        }
        else
        {
            SFXPlayer.Instance.PlaySFX(deadSFX, 0.8f);
        }
        this.GetComponent<BoxCollider2D>().sharedMaterial = frictionMat;

        // Clearing this flag stops Update and makes any further Dead call return.
        isActivated = false;
        rb.constraints = RigidbodyConstraints2D.None;

        rb.AddForceAtPosition(new Vector3(0, 0.5f), (_transform.position + new Vector3(Random.RandomRange(-1.0f, 1.0f), Random.RandomRange(-1.0f, 1.0f))), ForceMode2D.Impulse);

        if (!isBurnt)
        {
            sr.sprite = deadSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
        }
        else
        {
            sr.sprite = burntSprites[PlayerPrefs.GetInt("PlayerIndex", 0)];
        }

        if (birdFollower != null)
        {
            StartCoroutine(birdFollower.Dead());
        }
        // The position is stored before GameOver so that a revive in modes -1, 2 and 3 returns
        // here.
        lastPosBeforeDie = _transform.position;
        GameController.Instance.GameOver(GameOverReason.NOTSUCCESS);

        // If Resurect runs during this wait, the vanish effect is skipped entirely.
        yield return new WaitForSeconds(1.8f);
        if (isActivated)
        {
            yield break;
        }

        lightSR.gameObject.active = true;
        sr.enabled = false;
        EffectController.Instance.BlowEffect4(_transform.position);


        if (currentEffect != -1)
        {

            effectPS[currentEffect].Stop();

            if (effectPS2[currentEffect] != null)
            {
                effectPS2[currentEffect].Stop();
            }

        }
        Color c = new Color(1, 1, 1, 1);
        Color c2 = new Color(1, 1, 1, 0);
        lightSR.color = c2;

        // Cross-fades over about 10 frames, with the bird's alpha going down 0.1 per frame and the
        // light's going up. A revive midway restores an opaque bird and stops.
        while (sr.color.a > 0)
        {
            c.a -= 0.1f;
            c2.a += 0.1f;
            lightSR.color = c2;
            sr.color = c;
            if (isActivated)
            {
                sr.enabled = true;
                sr.color = new Color(1, 1, 1, 1);
                yield break;
            }
            yield return null;
        }

        sr.enabled = false;
        // Alpha is reset to 1 while the renderer is hidden, so Resurect, which only re-enables the
        // renderer, shows an opaque bird.
        c.a = 1;
        sr.color = c;
        while (lightSR.color.a > 0)
        {
            c2.a -= 0.1f;
            lightSR.color = c2;
            yield return null;
        }

        lightSR.gameObject.active = false;
    }

    GameObject lastStep;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!isActivated)
        {
            return;
        }


        if (collision.gameObject.CompareTag("Box"))
        {
            Transform parent = collision.transform.parent;

            // A box whose parent's name contains "Mark" is handed to the nearest CannonShooter up
            // that parent's hierarchy.
            if (parent != null && parent.gameObject.name.Contains("Mark"))
            {
                collision.transform.parent.GetComponentInParent<CannonShooter>().Grab(collision.rigidbody);
            }
        }

        // A spike touched while canKill is false and the bird is unprotected matches none of the
        // branches below, so the 0.5 s after a shield break is harmless.
        if (canKill && !isProtected
            && (collision.gameObject.CompareTag("Spike") || collision.gameObject.CompareTag("Spike2")))
        {
            if (!isInvinsibled)
            {
                if (collision.gameObject.name.Contains("Spear"))
                {
                    Dead(collision.gameObject.name, collision.transform);
                }
                else
                {
                    Dead(collision.gameObject.name);
                }
            }
            else
            {
                // The one-hit shield absorbs this contact, and killing is disabled for 0.5 s.
                isInvinsibled = false;
                shield2SR.enabled = false;
                canKill = false;
                Invoke("ResetKill", 0.5f);
                // In mode 2 a "Spike"-tagged hit also turns the bird like a wall and spawns a new
                // spike, with a 1 s spike cooldown.
                if (mode == 2 && collision.gameObject.CompareTag("Spike"))
                {

                    BlockGenerator.Instance.GenerateSpike(-(int)(velX / Mathf.Abs(velX)));
                    canGenerateSpike = false;
                    Invoke("ResetGenerateSpike", 1f);
                    velX = -velX;
                    if (index != 5)
                    {
                        _transform.localScale = new Vector3(-_transform.localScale.x, 1, 1);
                    }
                }
                // Spike2 objects and objects on layer 8 only play the spring feedback. Everything
                // else is smashed for one point and 1 or 2 coins, since the integer Random.Range
                // excludes its upper bound.
                if (!collision.gameObject.CompareTag("Spike2")
                    && (collision.gameObject.layer != 8))
                {
                    CameraShake.Instance.Shake(0.1f, 0.3f);
                    SFXPlayer.Instance.PlaySFX(hitSFX, 1);
                    GameController.Instance.UpdateScore();
                    GameController.Instance.UpdateCoin(Random.Range(1, 3));
                    EffectController.Instance.BlowEffect(collision.transform.position);
                    switch (collision.gameObject.name)
                    {
                        // These names are children of the object that should vanish, so their
                        // parent is deactivated instead.
                        case "Hammer":
                        case "Monster":
                            collision.transform.parent.gameObject.active = false;
                            break;
                        default:
                            collision.gameObject.active = false;
                            break;
                    }

                }
                else
                {
                    CameraShake.Instance.Shake(0.1f, 0.1f);
                    SFXPlayer.Instance.PlaySFX(springSFX, 0.4f);
                }
            }
        }
        else if (collision.gameObject.CompareTag("Step") && canStomp)
        {

            CameraShake.Instance.Shake(0.1f, 0.1f);
            SFXPlayer.Instance.PlaySFX(hitSFX, 0.4f);
            canStomp = false;
            Invoke("CanStomp", 0.5f);
            // Coins are given only when this object differs from the last one stomped. For
            // example, steps A, B, A taken at least 0.5 s apart reward three times, while A, A
            // rewards once.
            if (lastStep == null || !lastStep.Equals(collision.gameObject))
            {
                lastStep = collision.gameObject;
                EffectController.Instance.GemEffect(collision.transform.position);
                GameController.Instance.UpdateCoin(Random.Range(1, 3));
            }
        }
        else if (collision.gameObject.CompareTag("Spring") && canStomp)
        {
            collision.gameObject.GetComponent<Animator>().SetTrigger("Active");
            CameraShake.Instance.Shake(0.1f, 0.1f);
            SFXPlayer.Instance.PlaySFX(springSFX, 0.4f);
            canStomp = false;
            Invoke("CanStomp", 0.5f);
            if (lastStep == null || !lastStep.Equals(collision.gameObject))
            {
                lastStep = collision.gameObject;
                EffectController.Instance.GemEffect(collision.transform.position);

                GameController.Instance.UpdateCoin(Random.Range(1, 3));
            }
        }
        else if (isProtected && (collision.gameObject.layer != 8))
        {
            if (collision.gameObject.CompareTag("Spike") || collision.gameObject.CompareTag("Spring"))
            {
                CameraShake.Instance.Shake(0.1f, 0.3f);
                SFXPlayer.Instance.PlaySFX(hitSFX, 1);
                GameController.Instance.UpdateCoin(Random.Range(1, 5));
                GameController.Instance.UpdateScore();
                EffectController.Instance.BlowEffect(collision.transform.position);
                switch (collision.gameObject.name)
                {
                    case "Hammer":
                    case "Monster":
                    case "Spike":
                        collision.transform.parent.gameObject.active = false;
                        break;
                    default:
                        collision.gameObject.active = false;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Alpha drops 0.025 per frame, so the fade takes 40 frames. Meanwhile the bird eases toward
    /// 0.3 scale, keeping its facing sign, and toward x = 0 at 0.45 above its position.
    /// </summary>
    IEnumerator FadeOut()
    {
        if (birdFollower != null)
        {
            birdFollower.Escape();
        }
        Color c = new Color(1, 1, 1, 1);
        Vector3 to = _transform.position;
        Vector3 toScale = new Vector3((0.3f * _transform.localScale.x / Mathf.Abs(_transform.localScale.x)), 0.3f, 1);
        to.y += 0.45f;
        to.x = 0;
        while (c.a > 0)
        {
            sr.color = c;
            c.a -= 0.025f;
            _transform.localScale = Vector3.Lerp(_transform.localScale, toScale, 0.02f);
            _transform.position = Vector3.Lerp(_transform.position, to, 0.1f);
            yield return null;
        }
    }

    /// <summary>
    /// Same 40-frame fade and shrink, but the bird moves toward the key's position.
    /// </summary>
    IEnumerator GetInSafeHouse(Vector3 toPos)
    {
        if (birdFollower != null)
        {
            birdFollower.Escape();
        }
        Color c = new Color(1, 1, 1, 1);
        Vector3 to = toPos;
        Vector3 toScale = new Vector3((0.3f * _transform.localScale.x / Mathf.Abs(_transform.localScale.x)), 0.3f, 1);

        while (c.a > 0)
        {
            sr.color = c;
            c.a -= 0.025f;
            _transform.localScale = Vector3.Lerp(_transform.localScale, toScale, 0.02f);
            _transform.position = Vector3.Lerp(_transform.position, to, 0.1f);
            yield return null;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(!isActivated)
        {
            return;
        }
        if (collision.gameObject.CompareTag("Shield"))
        {
            // While protected or boosting, the pickup is left untouched and can be collected
            // later.
            if (isProtected || isBoosting)
            {
                return;
            }

            collision.gameObject.active = false;
            ActiveShield();
        }
        else if (collision.gameObject.CompareTag("Booster"))
        {
            if (isProtected || isBoosting)
            {
                return;
            }


            collision.gameObject.active = false;
            ActiveBooster();

        }
        else if (collision.gameObject.CompareTag("Gem"))
        {
            SFXPlayer.Instance.PlaySFX(collectSFX, 1);
            collision.gameObject.active = false;
            GameController.Instance.UpdateCoin(1);
        }
        else if (collision.gameObject.CompareTag("Key"))
        {
            // Only mode -1 ends the level on the key: the bird is frozen, fades out (or enters the
            // key's spot in chapter 3), and the game reports success. Other modes just remove the
            // key.
            if (mode != -1)
            {
                collision.gameObject.active = false;
            }
            else
            {
                collision.gameObject.active = false;

                isActivated = false;
                rb.isKinematic = true;
                rb.velocity = Vector2.zero;
                if (chapter != 3)
                {
                    StartCoroutine(FadeOut());
                }
                else if (chapter == 3)
                {
                    StartCoroutine(GetInSafeHouse(collision.transform.position));
                }
                GameController.Instance.GameOver(GameOverReason.SUCCESS);
            }
        }
        else if (!isProtected)
        {

            if (collision.gameObject.CompareTag("Spike"))
            {
                Dead(collision.gameObject.name);
            }
        }



        // Checked apart from the chain above, so a star registers even together with another tag
        // branch. The first character of the name is read as a 1-based digit; for example, "2Star"
        // gives index 1. int.Parse throws if that character is not a digit.
        if (collision.gameObject.CompareTag("Star"))
        {
            int starIndex = int.Parse(collision.gameObject.name[0].ToString()) - 1;
            BlockGenerator.Instance.GetStar(chapter, level, starIndex, collision.gameObject);
        }

    }

}
