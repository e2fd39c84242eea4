/*
 * Triggers level events when something enters this object's trigger collider, with each Inspector
 * flag choosing which effects run. Plate chains pass canPass forward: a first plate arms the next
 * one, a middle plate passes the arming on only if it was armed itself, and an unarmed middle or
 * last plate fires every spear shooter. Player entries then run the flagged camera, light, laser
 * and escape actions and pick one effect for obj from substrings of its name, while Box entries
 * support a smaller set of names. Coroutines run the timed door, trap, fade and light animations
 * through the GameController, CameraFlow, CameraShake and SFXPlayer singletons. isActivated makes
 * each entry fire once until the object is enabled again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonController : MonoBehaviour
{
    [SerializeField]
    Transform button;
    [SerializeField]
    GameObject obj;
    [SerializeField]
    Animator buttonAni;
    /// <summary>
    /// isFirst and isLast mark the ends of a plate chain, and nextButton links each plate to the
    /// one after it.
    /// </summary>
    [SerializeField]
    bool isFirst;
    [SerializeField]
    bool isLast;
    [SerializeField]
    bool activeLaser;
    [SerializeField]
    bool isStopCamera;
    [SerializeField]
    bool toNormalCam;
    [SerializeField]
    bool isContinueCamera;
    [SerializeField]
    bool isTriggerCamera;
    [SerializeField]
    AudioClip buttonPressSFX;
    [SerializeField]
    AudioClip doorOpenSFX;
    [SerializeField]
    AudioClip trapSFX;
    [SerializeField]
    AudioClip spearSFX;
    [SerializeField]
    AudioClip teleportSFX;
    [SerializeField]
    AudioClip flickerElectricitySFX;
    [SerializeField]
    AudioClip collapseSFX;
    [Header("Trap- Button Order")]
    [SerializeField]
    SpearShooter[] spearShooters;
    /// <summary>
    /// The plate that receives canPass. It is required when isFirst is set, and when it is set on a
    /// plate that is not first or last, that plate takes the chain branch and returns before any
    /// other effect.
    /// </summary>
    [SerializeField]
    ButtonController nextButton;
    /// <summary>
    /// Cleared in OnEnable so a re-enabled object fires again. didPlayedClip and didShakeCam are
    /// never cleared, so the custom clip and the shake happen only once for the life of the
    /// component.
    /// </summary>
    private bool isActivated;
    private bool didPlayedClip;
    private bool didShakeCam;
    [HideInInspector]
    public bool canPass;
    [SerializeField]
    bool didPlayerEscape1, didPlayerEscape2;
    [SerializeField]
    bool isBoxed;
    [SerializeField]
    bool pressSFX;
    /// <summary>
    /// Used as the first SetDelta argument while CameraStop eases the camera in.
    /// </summary>
    [SerializeField]
    float spikeSpeed = 0.03f;
    [SerializeField]
    bool isLight;
    [SerializeField]
    bool isBrokenLight;
    [SerializeField]
    bool isCageBroken;
    [SerializeField]
    bool isSideWay;
    /// <summary>
    /// When nonzero and isTriggerCamera is off, this value replaces the camera delta directly and
    /// obj is ignored.
    /// </summary>
    [SerializeField]
    float newSpikeSpeed;
    [Header("Custom Play SFX")]
    [SerializeField]
    AudioClip playThisClip;
    [Header("Shake Cam")]
    [SerializeField]
    bool canShake;
    [Header("Active this object")]
    [SerializeField]
    GameObject activeThis;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnEnable()
    {
        isActivated = false;
    }

    void Press()
    {
        if(buttonAni != null)
        {
            buttonAni.SetTrigger("Press");
        }
    }

    IEnumerator CloseDoor2(Transform t)
    {
        Animator ani = t.GetComponent<Animator>();
        yield return new WaitForSeconds(0.7f);
        ani.SetTrigger("Close");
        // A long, faint shake covers the 3 s the door animation plays, then a short, stronger jolt
        // marks its end. OpenDoor2 uses the same timing with the "Active" trigger.
        CameraShake.Instance.Shake(0.01f, 3f);
        SFXPlayer.Instance.PlaySFX(doorOpenSFX, 0.8f);
        yield return new WaitForSeconds(3f);
        CameraShake.Instance.Shake(0.1f, 0.1f);
    }

    IEnumerator OpenDoor(Transform t)
    {
        yield return new WaitForSeconds(1f);
        CameraShake.Instance.Shake(0.025f, 2.2f);
        SFXPlayer.Instance.PlaySFX(doorOpenSFX, 0.8f);
        // Raises the door by 0.01 per frame until its local y reaches 5, so the duration depends
        // on frame rate: starting from y 0 it takes 500 frames.
        while (t.localPosition.y < 5)
        {
            t.localPosition += new Vector3(0, 0.01f);
            yield return null;
        }
    }

    IEnumerator StopBlade(Transform t)
    {
        // Slides the blade right by 0.015 per frame until its local x reaches 1.5.
        while(t.localPosition.x < 1.5)
        {
            t.localPosition += new Vector3(0.015f, 0);
            yield return null;
        }
    }

    IEnumerator OpenDoor2(Transform t)
    {
        Animator ani = t.GetComponent<Animator>();
        yield return new WaitForSeconds(0.7f);
        ani.SetTrigger("Active");
        CameraShake.Instance.Shake(0.01f, 3f);
        SFXPlayer.Instance.PlaySFX(doorOpenSFX, 0.8f);
        yield return new WaitForSeconds(3f);
        CameraShake.Instance.Shake(0.1f, 0.1f);
    }

    IEnumerator TriggerTrap(Transform t, bool isLong)
    {
        Animator ani = t.GetComponent<Animator>();
        yield return new WaitForSeconds(0.5f);
        if (isLong) ani.SetTrigger("ActiveLong");else ani.SetTrigger("Active");
        CameraShake.Instance.Shake(0.035f, 0.5f);
        yield return new WaitForSeconds(0.4f);
        // Loops forever, repeating the sound and shake every 2.25 s for a long trap or 1 s for a
        // short one, until the coroutine stops with this object.
        while (true)
        {
            SFXPlayer.Instance.PlaySFX(trapSFX, 0.8f);
            CameraShake.Instance.Shake(0.1f, 0.1f);
            if (isLong)
            {
                yield return new WaitForSeconds(2.25f);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
        }
    }

    IEnumerator TriggerTrap2(Transform t)
    {
        Animator ani = t.GetComponent<Animator>();
        yield return new WaitForSeconds(0.2f);
        ani.SetTrigger("Active");
        yield return new WaitForSeconds(0.1f);
        CameraShake.Instance.Shake(0.05f, 0.1f);
        SFXPlayer.Instance.PlaySFX(spearSFX, 0.8f);
    }

    IEnumerator TriggerBox(Transform t)
    {
        SFXPlayer.Instance.PlaySFX(teleportSFX, 1f);
        SpriteRenderer sr = t.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
        t.GetChild(0).gameObject.active = true;
        sr.color = new Color(1,1,1,0);
        yield return new WaitForSeconds(0.5f);
        Color c = new Color(1,1,1,0);
        // Fades the pad sprite in by 0.025 alpha per frame, about 40 frames after the 0.5 s wait.
        // The value is then set to exactly 1 because the float sum can miss it.
        while(c.a < 1)
        {
            sr.color = c;
            c.a += 0.025f;
            yield return null;
        }
        c.a = 1;
        sr.color = c;
    }

    IEnumerator OpenDoor3(Transform t)
    {
        Transform light = t.GetChild(0);
        yield return new WaitForSeconds(0.7f);
        CameraShake.Instance.Shake(0.025f, 2.2f);
        SFXPlayer.Instance.PlaySFX(doorOpenSFX, 0.8f);
        // Turns the light by 2 degrees per frame, so one full turn takes 180 frames.
        for(int i = 0; i < 360;)
        {
            light.localEulerAngles += new Vector3(0, 0, 2);
            i = i + 2;
            yield return null;
        }
    }

    IEnumerator CameraStop(bool isBoxed)
    {
        // Toggles the camera: zooms out when it is not zoomed out, otherwise zooms back in. The
        // same trigger can therefore undo the change made by an earlier one.
        if (!GameController.Instance.isZoomOut())
        {
            GameController.Instance.setZoomOutSpike(!isBoxed);
            GameController.Instance.CameraZoomOut();
            if (isLight)
            {
                GameController.Instance.IncreaseLight();
            }
            if (isBoxed)
            {
                CameraFlow.Instance.Deactive();
            }
            else
            {
                // The second delta drops from 5 to 0 by 0.02 per frame, which takes 250 frames,
                // and is then set to exactly 0.
                float delta = 5;
                CameraFlow.Instance.SetDelta(-5f, 5f);
                while(delta > 0)
                {
                    delta -= 0.02f;
                    CameraFlow.Instance.SetDelta(spikeSpeed, delta);
                    yield return null;
                }
                CameraFlow.Instance.SetDelta(spikeSpeed, 0f);
            }
        }
        else
        {
            if (!toNormalCam)
            {
                GameController.Instance.CameraZoomIn();
            }
            else
            {
                GameController.Instance.ToDefaultCam();
            }
            if (isLight)
            {
                GameController.Instance.DecreaseLight();
            }
            if (isBoxed)
            {
                CameraFlow.Instance.Active();
            }
            else
            {
                CameraFlow.Instance.SetDelta(0.014f, 0f);
            }
        }
        yield return null;
    }

    IEnumerator CamZoomIn()
    {
        Camera c = Camera.main;
        // Shrinks the view by 0.1 per frame down to 5 and snaps to 5 at the end. For example,
        // starting at size 7 it takes 20 frames.
        while (c.orthographicSize > 5)
        {
            c.orthographicSize -= 0.1f;
            yield return null;
        }
        c.orthographicSize = 5;
    }

    IEnumerator ActiveAllSpear()
    {
        WaitForSeconds wait = new WaitForSeconds(0.05f);
        // Fires the shooters in array order, 0.05 s apart, with a sound for each shot.
        for (var i = 0; i < spearShooters.Length; i++)
        {
            spearShooters[i].Shoot();
            SFXPlayer.Instance.PlaySFX(spearSFX, 1f);
            yield return wait;
        }
    }

    IEnumerator BrokenLight()
    {
        // Flickers the ambient light with three dips. The first dip writes the levels 255, 205,
        // 155, 105 and 55, then 5, 55 and so on up to 205. After a 0.2 s pause the next dip writes
        // 255, 185 and 115, then 45, 115 and 185. The last dip repeats the first, and full
        // brightness is written at the end because no loop writes 255 on the way up.
        float c = 255;
        SFXPlayer.Instance.PlaySFX(flickerElectricitySFX, 0.7f);
        Color buffer;
        while (c > 50)
        {
            buffer = new Color(c / 255, c / 255, c / 255);
            RenderSettings.ambientSkyColor = RenderSettings.ambientGroundColor = RenderSettings.ambientEquatorColor = buffer;
            c -= 50;
            yield return null;
        }
        while (c < 255)
        {
            buffer = new Color(c / 255, c / 255, c / 255);
            RenderSettings.ambientSkyColor = RenderSettings.ambientGroundColor = RenderSettings.ambientEquatorColor = buffer;
            c += 50;
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);
        while (c > 50)
        {
            buffer = new Color(c / 255, c / 255, c / 255);
            RenderSettings.ambientSkyColor = RenderSettings.ambientGroundColor = RenderSettings.ambientEquatorColor = buffer;
            c -= 70;
            yield return null;
        }
        while (c < 255)
        {
            buffer = new Color(c / 255, c / 255, c / 255);
            RenderSettings.ambientSkyColor = RenderSettings.ambientGroundColor = RenderSettings.ambientEquatorColor = buffer;
            c += 70;
            yield return null;
        }
        while (c > 50)
        {
            buffer = new Color(c / 255, c / 255, c / 255);
            RenderSettings.ambientSkyColor = RenderSettings.ambientGroundColor = RenderSettings.ambientEquatorColor = buffer;
            c -= 50;
            yield return null;
        }
        while (c < 255)
        {
            buffer = new Color(c / 255, c / 255, c / 255);
            RenderSettings.ambientSkyColor = RenderSettings.ambientGroundColor = RenderSettings.ambientEquatorColor = buffer;
            c += 50;
            yield return null;
        }
        c = 255;
        buffer = new Color(c / 255, c / 255, c / 255);
        RenderSettings.ambientSkyColor = RenderSettings.ambientGroundColor = RenderSettings.ambientEquatorColor = buffer;
    }

    IEnumerator OpenPipe(Transform t)
    {
        yield return new WaitForSeconds(0.5f);
        SFXPlayer.Instance.PlaySFX(teleportSFX, 1f);
        // After 0.5 s the teleport becomes live: its animation and collider are enabled together.
        t.GetComponent<Animator>().enabled = true;
        t.GetComponent<BoxCollider2D>().enabled = true;
    }

    void StopCamera()
    {
        CameraFlow.Instance.StopCamera();
    }

    void ContinueCamera()
    {
        CameraFlow.Instance.ContinueCamera();
    }

    void PlayerEscape()
    {
        // didPlayerEscape1 takes priority. SetOutSide is called through Invoke by its name, 0.75 s
        // after the white screen starts.
        if (didPlayerEscape1)
        {
            GameController.Instance.ActiveWhite();
            Invoke("SetOutSide", 0.75f);
        }
        else if (didPlayerEscape2)
        {
            BGOutsideController.Instance.Active();
            GameController.Instance.DeactiveWhite();
        }
    }

    void SetOutSide()
    {
        GameController.Instance.SetOutSide();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (isActivated) return;
        // The custom clip does not return, so the remaining checks still run for the same entry.
        if(!didPlayedClip && playThisClip != null)
        {
            SFXPlayer.Instance.PlaySFX(playThisClip, 1f);
            isActivated = true;
            didPlayedClip = true;
        }
        if(!didShakeCam && canShake)
        {
            isActivated = true;
            CameraShake.Instance.Shake(0.15f, 1f);
            didShakeCam = true;
        }
        // A first plate only arms the next plate and returns, so none of the later effects apply
        // to it.
        if (isFirst)
        {
            isActivated = true;
            nextButton.canPass = true;
            Press();
            SFXPlayer.Instance.PlaySFX(buttonPressSFX, 0.8f);
            return;
        }
        else if(isLast)
        {
            isActivated = true;
            Press();
            SFXPlayer.Instance.PlaySFX(buttonPressSFX, 0.8f);
            // An armed last plate does not return and continues into the checks below. An unarmed
            // one fires the spears and stops.
            if (!canPass)
            {
                StartCoroutine(ActiveAllSpear());
                return;
            }
        }else if (nextButton != null)
        {
            isActivated = true;
            Press();
            SFXPlayer.Instance.PlaySFX(buttonPressSFX, 0.8f);
            if (!canPass)
            {
                StartCoroutine(ActiveAllSpear());
            }
            else
            {
                nextButton.canPass = true;
            }
            return;
        }
        // This and the cage and side-scroll checks below run for any collider, not only the
        // player, unless an earlier branch returned.
        if(activeThis != null)
        {
            activeThis.active = true;
        }
        if (isCageBroken)
        {
            isActivated = true;
            GameController.Instance.CageExplode();
            return;
        }
        if (isSideWay)
        {
            isActivated = true;
            GameController.Instance.ActiveSideScroll_Chapter3();
            StartCoroutine(CamZoomIn());
            return;
        }
        if (collision.gameObject.CompareTag("Player"))
        {
            isActivated = true;
            if (collapseSFX != null)
            {
                SFXPlayer.Instance.PlaySFX(collapseSFX, 1f);
                return;
            }
            else if (pressSFX)
            {
                Press();
                SFXPlayer.Instance.PlaySFX(buttonPressSFX, 0.8f);
            }
            if (didPlayerEscape1 || didPlayerEscape2)
            {
                PlayerEscape();
            }
            if (isBrokenLight)
            {
                StartCoroutine(BrokenLight());
            }
            if (activeLaser)
            {
                BigLaserController.Instance.Active(transform.position.y);
            }
            if (isStopCamera)
            {
                StopCamera();
            }
            if (isContinueCamera)
            {
                ContinueCamera();
            }
            if (isTriggerCamera)
            {
                StartCoroutine(CameraStop(isBoxed));
            }else if(newSpikeSpeed != 0)
            {
                CameraFlow.Instance.SetDelta(newSpikeSpeed,0f);
            }
            else if (obj != null)
            {
                // The name checks run in order and the first match wins. "Cannon3" comes before
                // "Cannon_Custom", and both come before "Cannon", because a plain "Cannon" test
                // would match all three. A name containing "Door" goes to OpenDoor before any
                // other test.
                if (obj.name.Contains("Door"))
                {
                    StartCoroutine(OpenDoor(obj.transform));
                }else if (obj.name.Contains("Flame"))
                {
                    obj.GetComponent<FlameThrowerController>().Deactive();
                }else if (obj.name.Contains("Laser"))
                {
                    obj.GetComponent<laserController>().Activate();
                }else if (obj.name.Contains("Teleport"))
                {
                    StartCoroutine(OpenPipe(obj.transform));
                }else if (obj.name.Contains("Cannon3"))
                {
                    obj.GetComponent<CannonShooter>().StartShooting();
                }else if (obj.name.Contains("Spike"))
                {
                    StartCoroutine(StopBlade(obj.transform));
                }else if (obj.name.Contains("Block12"))
                {
                    StartCoroutine(OpenDoor2(obj.transform));
                }else if (obj.name.Contains("Block13"))
                {
                    StartCoroutine(OpenDoor3(obj.transform));
                }else if (obj.name.Contains("Block14"))
                {
                    bool isLong = false;
                    if (obj.name.Contains("Long")) isLong = true;
                    StartCoroutine(TriggerTrap(obj.transform, isLong));
                }else if (obj.name.Contains("Cannon_Custom"))
                {
                    obj.GetComponent<SpearShooter>().Shoot();
                }
                else if (obj.name.Contains("Cannon"))
                {
                    StartCoroutine(TriggerTrap2(obj.transform));
                }else if (obj.name.Contains("Block15"))
                {
                    StartCoroutine(CloseDoor2(obj.transform));
                }else if (obj.name.Contains("Pad"))
                {
                    StartCoroutine(TriggerBox(obj.transform));
                }
            }
        }
        else if (collision.gameObject.CompareTag("Box"))
        {
            if (obj != null)
            {
                isActivated = true;
                if (pressSFX)
                {
                    Press();
                    SFXPlayer.Instance.PlaySFX(buttonPressSFX, 0.8f);
                }
                if (obj.name.Contains("Door"))
                {
                    BoxCollider2D bc = GetComponent<BoxCollider2D>();
                    // Makes this collider solid, so no further trigger entries reach it and the
                    // box rests against it. Its offset moves by 0.2 on x.
                    bc.isTrigger = false;
                    bc.offset = new Vector2(0.2f, 0f);
                    StartCoroutine(OpenDoor(obj.transform));
                }
                else if (obj.name.Contains("Pad"))
                {
                    StartCoroutine(TriggerBox(obj.transform));
                }
                else if (obj.name.Contains("Block12"))
                {
                    StartCoroutine(OpenDoor2(obj.transform));
                }else if (obj.name.Contains("Cannon_Custom"))
                {
                    CameraShake.Instance.Shake(0.05f, 0.1f);
                    SFXPlayer.Instance.PlaySFX(spearSFX, 0.8f);
                    obj.GetComponent<SpearShooter>().Shoot();
                }
                else
                {
                    // A box under an obj with no matching name leaves the plate armed for the next
                    // entry.
                    isActivated = false;
                }
            }
        }
    }
}
