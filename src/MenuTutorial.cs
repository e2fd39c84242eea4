/*
 * Runs a one-time menu tutorial that steps through the panel objects in `tutorials`, advanced by
 * Next from buttons, from ClaimReward and from the spin-wheel wait. Start uses two PlayerPrefs
 * flags to decide whether to show it. ActiveTutorial reveals the first step after a delay.
 * DoneTutorial hides this object and sets the flag, so Start does nothing on later loads. At step
 * 4, control passes to the spin wheel, and WaitForWheel calls Next once the wheel stops reporting
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuTutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject skipBtn, bg, nextBtn, panel;
    [SerializeField]
    private GameObject[] tutorials;
    [SerializeField]
    private SpinWheelController spinWheel;
    /// <summary>
    /// Index of the current step; Next reaches index 8, so `tutorials` needs at least nine entries.
    /// </summary>
    private int index;

    private void Start()
    {
        if (PlayerPrefs.GetInt("MenuTutorial", 0) == 0)
        {
            // The key is built as "Chapter1Level3"; when that flag is 1, the tutorial is marked
            // done without being shown.
            if(PlayerPrefs.GetInt("Chapter" + 1 + "Level" + 3, 0) == 1)
            {
                DoneTutorial();
            }
            else
            {
                panel.SetActive(true);
                // Invoke by name needs the string to match ActiveTutorial exactly; the panel stays
                // up during the 1.5 second delay.
                Invoke("ActiveTutorial", 1.5f);
            }
        }
    }
    private void ActiveTutorial()
    {
        panel.SetActive(false);
        bg.SetActive(true);
        nextBtn.SetActive(true);
        tutorials[index].SetActive(true);
        skipBtn.SetActive(true);
    }
    public void DoneTutorial()
    {
        gameObject.SetActive(false);
        PlayerPrefs.SetInt("MenuTutorial", 1);
    }
    public void Next()
    {
        // Next is ignored while the wheel is spinning, so a button press cannot skip past the
        // wheel step.
        if (spinWheel.IsActive()) return;
        
        // Step 4 stays visible when moving on; the child it hid is restored when index reaches 5.
        if(index != 4) tutorials[index].SetActive(false);
        // Index 8 is the last step: it switches mode and finishes, returning before index is
        // incremented.
        if(index == 8)
        {
            MenuController.Instance.ChangeToMode(1);
            DoneTutorial();
            return;
        }
        index++;
        tutorials[index].SetActive(true);
        if (index == 3)
        {
            nextBtn.SetActive(false);
        }
        if (index == 4)
        {
            skipBtn.SetActive(false);
            bg.SetActive(false);
            nextBtn.SetActive(false);
            // Hides child 1 of child 1 of step 4 while the wheel runs; the hierarchy must have
            // those children or GetChild throws.
            tutorials[index].transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
            spinWheel.ActiveWheel();
            StartCoroutine(WaitForWheel());
        }
        if(index == 5)
        {
            tutorials[4].transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
        }
        if (index == 7)
        {
            skipBtn.SetActive(true);
            bg.SetActive(true);
            nextBtn.SetActive(true);
            MenuController.Instance.ChangeToMode(-1);
        }
    }
    private IEnumerator WaitForWheel()
    {
        // Waits half a second before polling, then checks every frame and advances to step 5 once
        // the wheel is inactive.
        yield return new WaitForSeconds(0.5f);
        while (spinWheel.IsActive())
        {
            yield return null;
        }
        Next();
    }
    public void ClaimReward()
    {
        // Next runs 0.5 s later and still returns early if the wheel is active at that moment.
        Invoke("Next", 0.5f);
    }
    /// <summary>
    /// Quitting mid-tutorial also marks it as done.
    /// </summary>
    private void OnApplicationQuit()
    {
        DoneTutorial();
    }
}
