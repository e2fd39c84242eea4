/*
 * Spawns eagle groups for the eagle-attack minigame from pools found under eagleHolder, one pool
 * per child; the pool index equals the number of extra birds. Spawning begins 1.5 s after the game
 * controller reports the game started. Update then runs every eagle each frame and calls Generate
 * whenever timer reaches zero. Difficulty rises through the level table every five spawns, and
 * AllDead clears every eagle when the player continues.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniGameEagleAttack_EagleGenerator : MonoBehaviour
{
    public static MiniGameEagleAttack_EagleGenerator Instance { get; set; }
    [SerializeField]
    private float spawnDelay = 1;
    [SerializeField]
    private float initFallSpeed = 0.01f;
    [SerializeField]
    private Transform eagleHolder;
    /// <summary>
    /// The outer index is used as numbBird in Generate, which reaches 3, so eagleHolder needs at
    /// least four children.
    /// </summary>
    private List<List<MiniGame_EagleAttack_EagleController>> listEagle = new List<List<MiniGame_EagleAttack_EagleController>>();

    /// <summary>
    /// Each row is one phase: spawn delay in seconds, base fall speed, and a value copied into
    /// nextPoint.
    /// </summary>
    private float[,] level =
    {
        {2.5f, 0.02f, 5},
        {2f, 0.022f, 20},
        {1.4f, 0.027f, 30},
        {1.2f, 0.03f, 45},
        {1, 0.025f, 55}
    };
    [SerializeField]
    private float nextPoint = 5;
    /// <summary>
    /// Counts spawns; it drives the phase step every 5 spawns and the forced four-lane wave at
    /// exactly 25.
    /// </summary>
    private int totalSpawn;
    private int phase = 0;
    private bool isActivated;
    private float timer;

    private void Start()
    {
        Instance = this;

        for (int i = 0; i < eagleHolder.childCount; i++)
        {
            Transform child = eagleHolder.GetChild(i);

            listEagle.Add(new List<MiniGame_EagleAttack_EagleController>());
            for (int j = 0; j < child.childCount; j++)
            {
                listEagle[i].Add(child.GetChild(j).GetComponent<MiniGame_EagleAttack_EagleController>());
            }
        }
        initFallSpeed = level[phase,1];
        spawnDelay = level[phase,0];
        nextPoint = level[phase, 2];
        StartCoroutine(WaitForGameStart());
    }
    private IEnumerator WaitForGameStart()
    {
        yield return new WaitForSeconds(0.3f);
        MiniGameEagleAttack_GameController gc = MiniGameEagleAttack_GameController.Instance;
        while (!gc.IsGameStarted())
        {
            yield return null;
        }
        yield return new WaitForSeconds(1.5f);
        isActivated = true;
    }
    /// <summary>
    /// Spawns the mirrored partner eagle half a second after the original.
    /// </summary>
    private IEnumerator DelayGenerate(float mirrorPos)
    {
        yield return new WaitForSeconds(0.5f);
        Generate(mirrorPos);
    }
    private void Generate(float mirrorPos)
    {
        int type = Random.RandomRange(0, listEagle.Count);
        float rand = Random.Range(-2.2f, 2.2f);
        // 1000 means a random x in ±2.2; any other value is used as given, which is how
        // DelayGenerate passes the mirrored x.
        if (mirrorPos != 1000) rand = mirrorPos;
        float chance = Random.Range(0f, 1f);
        float extraSpeed = 0;
        // Above 0.85, a second eagle is scheduled at -rand (x 1.3 mirrors to -1.3) and half a
        // second is added to the wait; between 0.8 and 0.85, this eagle falls 0.01 faster.
        if (chance > 0.85f)
        {
            timer += 0.5f;
            StartCoroutine(DelayGenerate(-rand));
        }
        else if (chance > 0.8f)
        {
            extraSpeed = 0.01f;
        }
        int numbBird = 0;
        // On exactly the 25th spawn, three extra birds are forced, and timer is set to 2 s rather
        // than added to.
        if(totalSpawn == 25)
        {
            numbBird = 3;
            timer = 2;
        }
        else
        {
            chance = Random.RandomRange(0f, 1f);
            if (chance > 0.8f)
            {
                timer += 3f;
                numbBird = 2;
            }
            else if (chance > 0.5f)
            {
                timer += 0.5f;
                numbBird = 1;
            }
        }
        
        // Picks numbBird+1 distinct lanes from 0 to 3 by redrawing duplicates; with numbBird 3,
        // this yields all four lanes in random order.
        List<int> randList = new List<int>();
        for(int i = 0; i < numbBird+1; i++)
        {
            int r = Random.Range(0, 4);
            bool isDuplicate = false;
            for(int j = 0; j < i; j++)
            {
                if (randList[j] == r)
                {
                    isDuplicate = true;
                    break;
                }
            }
            if (!isDuplicate)
            {
                randList.Add(r);
            }
            else
            {
                i--;
            }
        }
        // Tries random eagles from the pool for this bird count until one's Active accepts the
        // lanes, speed and x.
        while (!listEagle[numbBird][type].Active(randList, initFallSpeed + extraSpeed, rand))
        {
            type = Random.RandomRange(0, listEagle[numbBird].Count);
        }
        totalSpawn++;
        // The phase advances after spawns 5, 10, 15 and 20 and stops at row 4; for example, after
        // spawn 10, spawnDelay becomes 1.4.
        if(phase < 4 && totalSpawn % 5 == 0)
        {
            phase++;
            initFallSpeed = level[phase, 1];
            spawnDelay = level[phase, 0];
            nextPoint = level[phase, 2];
        }
    }
    public void AllDead()
    {
        for(int i = 0; i < listEagle.Count; i++)
        {
            for(int j = 0; j < listEagle[i].Count; j++)
            {
                listEagle[i][j].Dead();
            }
        }
    }
    private void Update()
    {
        // With timeScale at 0, both eagle movement (the Run calls below) and spawning stop.
        if (!isActivated || Time.timeScale == 0) return;
        for (int i = 0; i < listEagle.Count; i++)
        {
            for(int j = 0, l = listEagle[i].Count; j < l; j++)
            {
                listEagle[i][j].Run();
            }
        }
        // Counts timer down; time added by Generate lengthens the gap before the next spawn.
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            return;
        }
        // Reset happens before Generate, so its additions stack on spawnDelay; for example, 2.5 +
        // 3 gives 5.5 s after a two-extra-bird wave in phase 0.
        timer = spawnDelay;
        Generate(1000);
    }
}
