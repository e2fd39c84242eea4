/*
 * Sets a 60 fps target, remaps 2560x1600 and 2560x1440 screens in either orientation to lower
 * fullscreen resolutions, and pauses or resumes audio from the saved sound setting. It then picks
 * the first scene from the saved tutorial stage: 0 goes to "Intro", 1 to "Game" and anything else
 * to "Menu". Load holds the new scene back until a minimum display time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Loader : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 60;
        if (Screen.currentResolution.height == 1600 && Screen.currentResolution.width == 2560)
            Screen.SetResolution(800, 1280, true);
        else if (Screen.currentResolution.height == 2560 && Screen.currentResolution.width == 1600)
            Screen.SetResolution(800, 1280, true);
        else if (Screen.currentResolution.height == 1440 && Screen.currentResolution.width == 2560)
            Screen.SetResolution(720, 1280, true);
        else if (Screen.currentResolution.height == 2560 && Screen.currentResolution.width == 1440)
            Screen.SetResolution(720, 1280, true);
        int sound = PlayerPrefs.GetInt("Sound", 1);
        if (sound == 1)
            AudioListener.pause = false;
        else
            AudioListener.pause = true;

        if (PlayerPrefs.GetInt("Tutorial", 0) == 0)
        {
            LoadScene("Intro");
        }
        else if (PlayerPrefs.GetInt("Tutorial", 0) == 1)
        {
            LoadScene("Game");
        }
        else
        {
            LoadScene("Menu");
        }
    }
    public void LoadScene(string scene)
    {
        StartCoroutine(Load(scene));
    }
    private IEnumerator Load(string scene)
    {
        //Just to wait until the black screen loaded
        yield return new WaitForSeconds(2.5f);

        AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene);
        async.allowSceneActivation = false;
        // The timer starts at the 2.5 seconds already waited and adds 0.016 per frame, about one
        // frame at 60 fps.
        float timer = 2.5f;
        while (async.progress < 0.9f)
        {
            timer += 0.016f;
            yield return null;
        }

        // With activation off, Unity holds progress at 0.9, so the first loop ends there. This
        // loop makes the frames counted since loading began reach at least 32 (0.5 / 0.016) before
        // the scene activates.
        while (timer < 3f)
        {
            timer += 0.016f;
            yield return null;
        }
        async.allowSceneActivation = true;
    }
}
