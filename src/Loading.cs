/*
 * Plays a scene transition: Load shows the loading overlay, fades its images in, then starts an
 * asynchronous load held back from activation. While loading, and until two seconds have passed, a
 * sword image swings each frame and both music sources are turned down. A black cover then fades
 * in and the scene activates. The isLoading flag makes later Load calls return early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    public static Loading Instance { get; set; }
    private Image[] images = new Image[20];
    public Transform sword;
    public Image black;
    private bool isLoading;
    public AudioSource music, music2;
    
    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
    }

    public void Load(string scene)
    {
        if (isLoading)
            return;
        transform.GetChild(0).gameObject.active = true;
        // Gathered after child 0 is activated, so the images under it are included in the fade.
        images = GetComponentsInChildren<Image>();
        for (int i = 0; i < images.Length; i++)
        {
            images[i].CrossFadeAlpha(0.0f, 0.0f, true);
        }
        sword.gameObject.active = true;
        black.gameObject.active = true;
        isLoading = true;
        StartCoroutine(FadeIn(scene));
    }

    private IEnumerator FadeIn(string scene)
    {
        sword.GetComponent<Image>().CrossFadeAlpha(0.0f, 0.0f, true);
        black.CrossFadeAlpha(0.0f, 0.0f, true);
        Transform blackTransform = black.transform;
        for(int i = 0; i < blackTransform.GetChildCount(); i++)
        {
            blackTransform.GetChild(i).GetComponent<Image>().CrossFadeAlpha(0.0f, 0.0f, true);
        }
        yield return null;
        sword.GetComponent<Image>().CrossFadeAlpha(1.0f, 0.3f, true);
        float vel = 0.0f, angle = 0.0f;
        for (int i = 0; i < images.Length; i++)
        {
            images[i].CrossFadeAlpha(1.0f, 1.0f, true);
        }
        yield return new WaitForSeconds(1.0f);

        AsyncOperation async = SceneManager.LoadSceneAsync(scene);
        async.allowSceneActivation = false;
        // The timer counts from the load start, so the swing and music fade go on for at least two
        // seconds even if the load finishes sooner.
        float timer = 0.0f;
        while (async.progress < 0.9f)
        {
            timer += Time.deltaTime;
            if (sword.localEulerAngles.z < 180.0f)
            {
                // Velocity grows by 0.5 per frame while the reported z is below 180 and shrinks
                // from 180 up, so the sword speeds up toward 180 and slows past it, rocking back
                // and forth. From rest the angle goes 0, 0.5, 1.5, 3.
                angle += vel;
                vel += 0.5f;
            }
            if (sword.localEulerAngles.z >= 180.0f)
            {
                angle += vel;
                vel -= 0.5f;
            }
            sword.localEulerAngles = new Vector3(0, 0, angle);
            yield return null;
        }

        while (timer < 2.0f)
        {
            // Each frame lowers both volumes by 0.0005, and both are forced to 0 once the black
            // cover starts fading in.
            music.volume -= 0.0005f;
            music2.volume -= 0.0005f;
            if (sword.localEulerAngles.z < 180.0f)
            {
                angle += vel;
                vel += 0.5f;
            }
            if (sword.localEulerAngles.z >= 180.0f)
            {
                angle += vel;
                vel -= 0.5f;
            }
            sword.localEulerAngles = new Vector3(0, 0, angle);
            timer += Time.deltaTime;
            yield return null;
        }

        black.CrossFadeAlpha(1.0f, 0.25f, true);
        for (int i = 0; i < blackTransform.GetChildCount(); i++)
        {
            blackTransform.GetChild(i).GetComponent<Image>().CrossFadeAlpha(1.0f, 0.25f, true);
        }
        
        music.volume = music2.volume = 0.0f;
        yield return new WaitForSeconds(0.3f);
        async.allowSceneActivation = true;
    }
}
