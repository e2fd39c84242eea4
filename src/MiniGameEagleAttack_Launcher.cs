/*
 * Drives the player's cannon. It rises into place after the game starts, aims by following touch
 * drags low on the screen, and fires pooled balls of the selected element type. Check treats
 * ballList as consecutive pairs, one pair per type, and fires the first inactive ball of the
 * current pair; if none is free, the light fades out instead. Fire enforces a cooldown through
 * timer and, on a type switch, starts the Change animation before firing. SetActive lets the game
 * controller stop input on game over and restore it on continue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniGameEagleAttack_Launcher : MonoBehaviour
{
    public static MiniGameEagleAttack_Launcher Instance { get; set; }

    [SerializeField]
    private Transform ballHolder, launcherTransforms, elementTop;
    [SerializeField]
    private SpriteRenderer lightLauncherSR, laserLauncherSR, currentElement;
    /// <summary>
    /// Index into lightColors and elementSprites, and into ballList as currentType*2.
    /// </summary>
    private int currentType = 0;
    [SerializeField]
    private Sprite[] elementSprites;
    [SerializeField]
    private AudioClip fireSFX, noBallSFX, reloadSFX;
    /// <summary>
    /// Filled from ballHolder's grandchildren in order, so type n uses entries 2n and 2n+1.
    /// </summary>
    private List<MiniGameEagleAttack_Ball> ballList = new List<MiniGameEagleAttack_Ball>();
    private bool isActivated, isChanging;
    [SerializeField]
    private Color[] lightColors;
    private float dragTimer;
    /// <summary>
    /// oy is the up reference for the aim angle; direction keeps that angle in z and is passed to
    /// each ball as its Euler angles.
    /// </summary>
    private Vector3 oy = new Vector3(0, 1),
    direction = Vector3.zero,
    firstPos, lastPos;
    private int ballIndex;
    /// <summary>
    /// Fire cooldown in seconds; Update counts it down while active.
    /// </summary>
    private float timer = 0.2f;
    private bool canShoot;
    private bool isKnockingBack;
    private Camera cam;
    private void Start()
    {
        Instance = this;

        for (int i = 0; i < ballHolder.childCount; i++)
        {
            Transform childHolder = ballHolder.GetChild(i);
            for (int j = 0; j < childHolder.childCount; j++)
            {
                ballList.Add(childHolder.GetChild(j).GetComponent<MiniGameEagleAttack_Ball>());
            }
        }
        cam = Camera.main;
        StartCoroutine(WaitForGameStart());
        ChangeType(0);
    }
    public void SetActive(bool active)
    {
        isActivated = active;
    }
    /// <summary>
    /// Parks the launcher at y -5.513, waits for the game start, then raises it 0.05 per frame to
    /// -3.42 before enabling input.
    /// </summary>
    private IEnumerator WaitForGameStart()
    {
        Transform _transform = transform;
        _transform.localPosition = new Vector3(0, -5.513f);
        yield return new WaitForSeconds(2f);
        MiniGameEagleAttack_GameController gc = MiniGameEagleAttack_GameController.Instance;
        while (!gc.IsGameStarted())
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        while(_transform.localPosition.y < -3.42f)
        {
            _transform.localPosition += new Vector3(0, 0.05f);
            yield return null;
        }
        _transform.localPosition = new Vector3(0, -3.42f);
        isActivated = true;
    }
    public void ChangeType(int type)
    {
        // A type request made while a change animation runs is ignored.
        if (isChanging) return;
        isChanging = true;
        StartCoroutine(Change(type));
    }
    private IEnumerator Change(int type)
    {
        // currentType changes immediately, so a Check during the animation already uses the new
        // type's balls.
        currentType = type;
        Color c = lightColors[type];
        // Grows elementTop by 0.1 per frame past 0.8608, swaps the sprite at full size, then
        // shrinks it to 0, about 9 frames each way from scale 0; each frame the light colour moves
        // 20% toward the type colour.
        while(elementTop.localScale.x < 0.8608002f)
        {
            elementTop.localScale += new Vector3(0.1f, 0.1f);
            lightLauncherSR.color = Color.Lerp(lightLauncherSR.color, c, 0.2f);
            yield return null;
        }
        elementTop.localScale = new Vector3(0.8608002f, 0.8608002f, 1f);
        currentElement.sprite = elementSprites[currentType];
        while (elementTop.localScale.x > 0)
        {
            elementTop.localScale -= new Vector3(0.1f, 0.1f);
            lightLauncherSR.color = Color.Lerp(lightLauncherSR.color, c, 0.2f);
            yield return null;
        }
        elementTop.localScale = new Vector3(0f, 0f, 1f);
        isChanging = false;
    }

    public void DeactiveCannon(int type)
    {
    }

    private void Check()
    {
        // Every shot uses launch force 2.5.
        float magnitude = 2.5f;
        int count = ballHolder.childCount;
        int t = currentType * 2;

        int ti = t + 2;
        bool fired = false;
        // Scans only the current type's pair; the first ball whose Active accepts is fired.
        for (int i = t; i < ti; i++)
        {
            if (ballList[i].Active(magnitude, direction))
            {
                fired = true;
                break;
            }
        }
        if (!fired)
        {
            SFXPlayer.Instance.PlaySFX(noBallSFX, 1);
            StartCoroutine(LightOut(currentType));
        }
        else
        {
            StartCoroutine(LauncherKnockBack(currentType));
            SFXPlayer.Instance.PlaySFX(fireSFX, 0.9f);
            
        }
    }

    private IEnumerator LightOut(int type)
    {
        // Returns at once if the light is already mostly dim; otherwise it lowers alpha by a fixed
        // step each frame and clamps it at 0.
        if (lightLauncherSR.color.a < 0.5f) yield break;
        Color c = new Color(0, 0, 0, 0.078431375f);
        while (lightLauncherSR.color.a > 0)
        {
            lightLauncherSR.color -= c;
            yield return null;
        }
        lightLauncherSR.color = new Color(lightLauncherSR.color.r, lightLauncherSR.color.g, lightLauncherSR.color.b, 0);
    }

    public IEnumerator LightOn(int type)
    {
        
        // Mirrors LightOut: it plays the reload sound and raises alpha by the same step each
        // frame, clamping it at 1.
        if (lightLauncherSR.color.a > 0.5f) yield break;
        SFXPlayer.Instance.PlaySFX(reloadSFX, 0.9f);
        Color c = new Color(0, 0, 0, 0.078431375f);
        while (lightLauncherSR.color.a < 1)
        {
            lightLauncherSR.color += c;
            yield return null;
        }
        lightLauncherSR.color = new Color(lightLauncherSR.color.r, lightLauncherSR.color.g, lightLauncherSR.color.b, 1);
    }
    private IEnumerator LauncherKnockBack(int currentType)
    {
        
        // Only one knock-back runs at a time, so def is the resting position; the down and up
        // halves can take different frame counts, so the final assignment restores def exactly.
        if (isKnockingBack) yield break;
        isKnockingBack = true;
        float timer = 0.05f;
        Vector3 def = launcherTransforms.localPosition;
        while (timer > 0)
        {
            launcherTransforms.localPosition -= new Vector3(0, 0.1f);
            timer -= Time.deltaTime;
            yield return null;
        }
        timer = 0.05f;
        while (timer > 0)
        {
            launcherTransforms.localPosition += new Vector3(0, 0.1f);
            timer -= Time.deltaTime;
            yield return null;
        }
        launcherTransforms.localPosition = def;
        isKnockingBack = false;
    }
    private void Update()
    {
        if (!isActivated || Time.timeScale == 0) return;
        if(timer > 0)
        {
            timer -= Time.deltaTime;
        }
        int tc = Input.touchCount;
        if (tc > 0)
        {
            for (int i = 0; i < tc; i++)
            {
                Touch touch = Input.GetTouch(i);
                Vector3 pos = touch.position;
                
                // Only touches whose screen y is below 331 steer the cannon.
                if (pos.y < 331f)
                {
                    if (touch.phase == TouchPhase.Moved)
                    {
                        // Aim is measured from the screen point two units along the barrel's right
                        // axis.
                        Vector3 barrel = launcherTransforms.position + launcherTransforms.right * 2;
                        firstPos = Camera.main.WorldToScreenPoint(barrel);
                        lastPos = pos;

                        // new direction target
                        Vector3 newDir = new Vector3(-lastPos.x + firstPos.x, -lastPos.y + firstPos.y);

                        // Touches above that point are skipped. For example, barrel point (500,
                        // 300) and touch (400, 200) give newDir (100, 100), which is 45 degrees
                        // from up.
                        if (firstPos.y < lastPos.y) continue;

                        // calculate angle
                        direction.z = Vector3.Angle(oy, newDir);
                        // In that example, firstPos.x 500 > 400 flips the angle to -45; the
                        // rotation below then eases 30% per frame toward that angle plus 90,
                        // turning the barrel's right axis to where a ball's up axis will point.
                        if (firstPos.x > lastPos.x)
                        {
                            direction.z = -direction.z;
                        }

                        // rotate
                        launcherTransforms.localEulerAngles = Vector3.Lerp(launcherTransforms.localEulerAngles, direction + new Vector3(0, 0, 90), 0.3f);
                    }
                }
            }
        }
    }
    public void Fire(int type)
    {
        // Presses during the cooldown are dropped. On a type change, the shot fires 0.2 s later
        // through Invoke and the cooldown becomes 0.5 s; otherwise, it fires at once with a 0.2 s
        // cooldown.
        if (timer > 0) return;
        timer = 0.2f;
        if (currentType != type)
        {
            ChangeType(type);
            Invoke("Check", 0.2f);
            timer = 0.5f;
        }
        else
        {
            Check();
        }
        
    }

}
