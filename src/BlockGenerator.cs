/*
 * Places level content in one of three setups chosen by the saved "Mode". Mode -1 loads a
 * hand-built chapter level and toggles its children by their distance from the camera in
 * CheckBlockPosition. Mode 2 builds a spike and gem pool and spawns a spike wall on one side each
 * time GenerateSpike is called. Any other mode reuses pre-placed blocks and pooled gems: Update
 * calls Generate whenever the player climbs within 8 of root, then advances root by delta. Objects
 * are never destroyed; everything is shown or hidden by switching GameObject.active, and free
 * slots are found by random probing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockGenerator : MonoBehaviour
{
    public static BlockGenerator Instance { get; set; }

    public GameObject[] blockPrefabs;
    public GameObject[] itemPrefabs;
    public GameObject gemPrefab;
    public GameObject spikePrefab;

    [SerializeField]
    List<GameObject> blocks = new List<GameObject>();

    [SerializeField]
    Transform spikeContainer;

    [SerializeField]
    Transform block2;

    [SerializeField]
    List<GameObject> gems = new List<GameObject>();
    [SerializeField]
    List<GameObject> spikes = new List<GameObject>();

    /// <summary>
    /// root is the height of the next generated block. Generate and Update both advance it.
    /// </summary>
    float root = 7;
    [HideInInspector]
    public float rootItem = 20;

    Transform _transformPlayer;
    Transform _transformCamera;

    [SerializeField]
    float delta;

    /// <summary>
    /// Maps each 20-unit band of camera height to a difficulty tier for the first four bands.
    /// </summary>
    int[] order = new int[4];

    [HideInInspector]
    public bool isBoosting;

    bool isActivated;
    bool isCageModeActivated;

    List<List<GameObject>> levels = new List<List<GameObject>>();

    /// <summary>
    /// blocksLevel, isBlockActivated and noDeactive are parallel lists and must stay the same
    /// length, with one entry per tracked level child.
    /// </summary>
    List<Transform> blocksLevel = new List<Transform>();
    List<bool> isBlockActivated = new List<bool>();
    List<bool> noDeactive = new List<bool>();

    [SerializeField]
    GameObject[] chapters;

    int chapter = 1;
    int level = 1;

    int mode = -1;

    float camDelta = 0;

    int maxHole;
    int spikeMin = 4;
    int spikeMax = 9;

    /// <summary>
    /// These hold the x position and type of the last placed block. Generate uses them to avoid
    /// repeating a type and to measure horizontal jumps.
    /// </summary>
    float lastX = 99f;
    float lastType;
    string lastName = string.Empty;

    bool isCounting = true;
    int indexOrder;

    private void Start()
    {
        Instance = this;
        _transformPlayer = PlayerController.Instance.transform;
        _transformCamera = CameraFlow.Instance.transform;
        mode = PlayerPrefs.GetInt("Mode", -1);

        // In this story path and in mode 2, isActivated stays false, so Update never generates
        // blocks.
        if (mode == -1)
        {
            chapter = PlayerPrefs.GetInt("Chapter", 1);
            level = PlayerPrefs.GetInt("Level", 1);

            InitLevel(PlayerPrefs.GetInt("Chapter", 1), PlayerPrefs.GetInt("Level", 1));

            if (chapter == 3)
            {
                isActivated = false;
            }
            return;
        }

        if (mode == 2)
        {
            block2.gameObject.active = true;
            InitSpike();
            isActivated = false;
            return;
        }

        isActivated = true;
        Init();
        Debug.Log("BLOCK GENERATOR");

    }

    void Init()
    {
        Transform blockParent = transform;
        for (int i = 0; i < blockPrefabs.Length; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // The first blockPrefabs.Length × 5 children are taken as five copies of each
                // block type in order. This is why index / 5 gives the type elsewhere.
                GameObject block = blockParent.GetChild(i * 5 + j).gameObject;
                block.transform.SetParent(transform);
                block.active = false;
                blocks.Add(block);
            }
        }

        for (int i = 0; i < 10; i++)
        {
            GameObject gem = Instantiate(gemPrefab);
            gem.transform.SetParent(transform);
            gem.active = false;
            gems.Add(gem);
        }

        order[0] = 0;
        order[1] = 1;
        order[2] = 2;
        order[3] = 3;
    }

    public void ZoomIn_Chapter3()
    {
        StartCoroutine(ZoomIn());
    }



    IEnumerator ZoomIn()
    {
        Transform levelParent = chapters[chapter - 1].transform.GetChild(level - 1);
        levelParent.gameObject.active = true;

        // The lerp aims at 2.5 so the scale passes 2 in finite time. The line after the loop then
        // snaps it to exactly 2.
        while (levelParent.localScale.x < 2)
        {
            levelParent.localScale = Vector3.Lerp(levelParent.localScale, Vector3.one * 2.5f, 0.01f);
            yield return null;
        }
        levelParent.localScale = Vector3.one * 2;
    }

    void InitLevel(int chapter, int level)
    {
        // The parameters shadow the chapter and level fields. Start passes the same saved values.
        Transform levelParent = chapters[chapter - 1].transform.GetChild(level - 1);
        levelParent.gameObject.active = true;

        // The first three children are always tracked and start hidden.
        for (int i = 0; i < 3; i++)
        {
            Transform child = levelParent.GetChild(i);
            child.gameObject.active = false;
            isBlockActivated.Add(false);
            blocksLevel.Add(child);
            noDeactive.Add(false);
        }

        Transform tempCage = levelParent.GetChild(3);
        int start = 3;
        // A fourth child named "Cage" is tracked too. If its bird was already saved, it is marked
        // as activated, so CheckBlockPosition never switches it on.
        if (tempCage.gameObject.name.Equals("Cage"))
        {
            start = 4;
            blocksLevel.Add(tempCage);
            tempCage.gameObject.active = false;
            noDeactive.Add(false);

            if (PlayerPrefs.GetInt("SaveBird-" + chapter + "-" + level, 0) == 1)
            {
                isBlockActivated.Add(true);
            }
            else
            {
                isBlockActivated.Add(false);
            }
        }

        // The loop stops one short of the child count, so the last child is never tracked or
        // hidden.
        for (int i = start; i < levelParent.GetChildCount() - 1; i++)
        {
            Transform child = levelParent.GetChild(i);
            // Children with these names get the wider 30-unit window used in chapter 4.
            if (child.gameObject.name.Contains("Laser") || child.gameObject.name.Contains("Door2") || child.gameObject.name.Contains("Door3") || child.gameObject.name.Contains("Painting1"))
                noDeactive.Add(true);
            else
                noDeactive.Add(false);
            blocksLevel.Add(child);
            child.gameObject.active = false;
            isBlockActivated.Add(false);
        }

        // In other chapters, tracking starts only when ActiveCheckPosition is called.
        if (chapter == 3)
        {
            StartCoroutine(CheckBlockPosition());

        }
    }

    public void SaveBird()
    {
        GameController.Instance.SaveBird();
    }

    public void GetStar(int chapter, int level, int star, GameObject starObject)
    {
        starObject.active = false;
        GameController.Instance.SetStar(star);
    }

    public void SetDelta(float delta)
    {
        camDelta = delta;
    }

    public void ActiveCheckPosition()
    {
        StartCoroutine(CheckBlockPosition());
    }

    IEnumerator CheckBlockPosition()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        // The count is read once, so children added to blocksLevel later are not checked.
        int count = blocksLevel.Count;
        while (true)
        {
            for (int i = 0; i < count; i++)
            {
                float root = 0;
                float pos = 0;
                float plusDelta = 0;
                // Chapter 4 compares x positions; all other chapters compare y. Both use the
                // chapter field, not InitLevel's parameter.
                if ((chapter == 4))
                {
                    plusDelta = 10;
                    if (noDeactive[i])
                    {
                        plusDelta = 30;
                    }
                    root = blocksLevel[i].localPosition.x;
                    pos = _transformCamera.localPosition.x;
                }
                else
                {
                    plusDelta = 10;
                    root = blocksLevel[i].localPosition.y;
                    pos = _transformCamera.localPosition.y;

                }
                plusDelta += camDelta;
                GameObject block = blocksLevel[i].gameObject;
                // With plusDelta 10, camDelta 0 and the camera at 20: a child below 12.5 or above
                // 30 is hidden, and one between 12.5 and 27.5 is shown. Between 27.5 and 30
                // nothing changes.
                if (root < pos - plusDelta + 2.5f || root > pos + plusDelta)
                {
                    block.active = false;
                }
                else if (root >= pos - plusDelta + 2.5f && root <= pos + plusDelta - 2.5f)
                {
                    // Each child is switched on at most once. After it leaves the window it stays
                    // hidden.
                    if (!isBlockActivated[i])
                    {
                        block.active = true;
                        isBlockActivated[i] = true;
                    }
                }
            }
            yield return wait;
        }
    }

    public void ActiveCageMode()
    {
        // The first call clears canGenerate and sets a cooldown, so it is set back to true for the
        // second side to spawn in the same frame.
        GenerateSpike(1);
        canGenerate = true;
        GenerateSpike(-1);
    }

    public void ActiveCageChap3()
    {
    }

    IEnumerator CageZoomIn()
    {
        yield return new WaitForSeconds(0.5f);
        Transform levelParent = chapters[chapter - 1].transform.GetChild(level - 1);

        while (levelParent.localScale.x > 1)
        {
            // The scale shrinks by 1.5 per second until x reaches 1, then snaps to exactly 1.
            levelParent.localScale -= new Vector3(Time.deltaTime, Time.deltaTime, 0) * 1.5f;
            yield return null;
        }

        levelParent.localScale = Vector3.one;
    }

    public void HideAll()
    {
        // Stops further walls, then slides every visible spike outward on the side its local x
        // falls on.
        canGenerate = false;
        List<Transform> leftSpikes = new List<Transform>();
        List<Transform> rightSpikes = new List<Transform>();

        for (int i = 0; i < spikes.Count; i++)
        {
            if(spikes[i].active)
            {
                if(spikes[i].transform.localPosition.x < 0)
                {
                    leftSpikes.Add(spikes[i].transform);
                }
                else
                {
                    rightSpikes.Add(spikes[i].transform);
                }
            }
        }
        StartCoroutine(HideSpike(leftSpikes, -1));
        StartCoroutine(HideSpike(rightSpikes, 1));

    }

    int maxDelta = 9;
    int minDelta = 7;

    public void SetDeltaCageMode(int min, int max)
    {
        minDelta = min;
        maxDelta = max;
    }

    Transform GetSpike()
    {
        int index = 0;
        // This probes random slots until it finds a hidden spike. At least one spike must be
        // hidden, or the loop never ends.
        do
        {
            index = Random.Range(0, spikes.Count);
        } while (spikes[index].active);
        spikes[index].active = true;
        return spikes[index].transform;
    }

    private void ResetGenerate()
    {
        canGenerate = true;
    }
    
    bool canGenerate = true;
    public void GenerateSpike(int side)
    {
        if(!canGenerate)
        {
            return;
        }
        // A cooldown of 0.8 s: calls made during it are ignored.
        canGenerate = false;
        Invoke("ResetGenerate", 0.8f);
        CameraShake.Instance.Shake(0.1f, 0.1f);
        if (GameController.Instance.score > 10)
        {
            SetDeltaCageMode(5, 9);
        }
        else if(GameController.Instance.score > 17)
        {
            SetDeltaCageMode(5, 8);
        }
        else if(GameController.Instance.score > 10)
        {
            SetDeltaCageMode(4, 8);
        }

        List<Transform> oldSpikes = new List<Transform>();
        for (int i = 0; i < spikes.Count; i++)
        {
            if (spikes[i].active)
            {
                // side × x is positive only for spikes already on the requested side. Those slide
                // out before the new wall appears.
                if(side*spikes[i].transform.localPosition.x > 0)
                {
                    oldSpikes.Add(spikes[i].transform);
                }
            }
        }
        if (oldSpikes.Count != 0)
        {
            StartCoroutine(HideSpike(oldSpikes, side));
        }

        // The 25 slots form a column. A 1 marks a gap with no spike.
        int[] positions = new int[25];
        int randomPos = UnityEngine.Random.Range(1, 20);
        // Int Random.Range excludes its upper bound. With randomPos 10 and randomRange 7, slots 10
        // to 16 are left open.
        int randomRange = UnityEngine.Random.Range(minDelta, maxDelta);
        for (int i = randomPos; i < randomPos + randomRange && i < 25; i++)
        {
            positions[i] = 1;
        }
        float rand = Random.Range(0, 1f);
        if (rand > 0.6f)
        {
            // The second gap, added 40% of the time, goes after the first when at least 7 slots
            // remain. From the example, 25 − 10 − 7 = 8, so it starts in 18 or 19; otherwise it
            // goes before the first gap.
            if (25 - randomPos - randomRange >= 7)
            {
                int randomPos1 = Random.Range(randomPos + randomRange + 1, 20);
                randomRange = Random.Range(minDelta, maxDelta);
                for (int i = randomPos1; i < randomPos1 + randomRange && i < 25; i++)
                {
                    positions[i] = 1;
                }
            }
            else
            {
                randomRange = Random.Range(minDelta, maxDelta);
                int randomPos1 = Random.Range(0, randomPos - randomRange);
                for (int i = randomPos1; i < randomPos1 + randomRange && i < 25; i++)
                {
                    positions[i] = 1;
                }
            }
        }

        List<Transform> newSpikes = new List<Transform>();
        for(int i = 0; i < 25; i++)
        {
            if(positions[i] == 0)
            {
                Transform trans = GetSpike();
                // Slot i sits at y = i × 0.3 − 3.6, so slot 0 is at −3.6 and slot 24 at 3.6. x is
                // 3 on the chosen side, and the spike is turned 90 degrees toward the middle.
                trans.localPosition = new Vector3(3 * side, i * 0.30f + -3.60f);
                trans.localEulerAngles = new Vector3(0,0,90*side );
                newSpikes.Add(trans);
            }
        }

        StartCoroutine(ShowSpike(newSpikes, side));

        rand = Random.Range(0, 1f);
        if (rand > 0.6f)
        {
            GenerateGem(new Vector3(Random.Range(-1.8f,1.8f), Random.Range(-2f, 2f)));
        }
    }

    IEnumerator HideSpike(List<Transform> spikesToHide, int side)
    {
        float timer = 0.5f;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            for (int i = 0; i < spikesToHide.Count; i++)
            {
                // The spikes move 0.1 per frame for half a second, so the distance depends on the
                // frame rate. They are hidden afterwards.
                spikesToHide[i].localPosition += new Vector3(0.1f * side, 0);
            }
            yield return null;
        }
        for (int i = 0; i < spikesToHide.Count; i++)
        {
            spikesToHide[i].gameObject.active = false;
        }
    }

    IEnumerator ShowSpike(List<Transform> spikesToShow, int side)
    {
        float x = 3 * side;
        float to = 2.616f;
        float d = 0.38400006f;

        // d starts at 0.384 and drops 0.05 per frame, so the loop runs 8 frames and moves each
        // spike 0.4 inward.
        while (d > 0)
        {
            d -= 0.05f;
            for (int i = 0; i < spikesToShow.Count; i++)
            {
                spikesToShow[i].localPosition += new Vector3(-0.05f*side, 0);
            }
            yield return null;
        }
    }


    private void InitSpike()
    {
        for (int i = 0; i < 60; i++)
        {
            GameObject spike = Instantiate(spikePrefab);
            spike.transform.SetParent(spikeContainer);
            spike.active = false;
            spikes.Add(spike);
        }

        for (int i = 0; i < 10; i++)
        {
            GameObject gem = Instantiate(gemPrefab);
            gem.transform.SetParent(transform);
            gem.active = false;
            gems.Add(gem);
        }
    }

    public void ResetAllBlock()
    {
        Invoke("ResetBlock", 3);
    }

    void ResetBlock()
    {
        Debug.Log("RESET");
        // This re-enables every child of the first 30 pooled blocks, so the pool needs at least 30
        // entries.
        for (int i = 0; i < 3 * 10; i++)
        {
            Transform block = blocks[i].transform;
            for(int j = 0; j < block.childCount; j++)
            {
                if(!block.GetChild(j).gameObject.active)
                {
                    block.GetChild(j).gameObject.active = true;
                }
            }
        }
    }

    public void SetDelta()
    {
        // Spacing between generated blocks shrinks by 0.1 per call, down to a floor of 1.8.
        delta -= 0.1f;
        delta = Mathf.Max(1.8f, delta);
    }

    void Generate(float root)
    {
        int index = 0;
        int blockType = index / 5;
        int floor = 0;
        int ceil = 0;
        

        if (isCounting)
        {
            // The int cast truncates, so a camera y of 45 gives band 2. The tier in order[2] then
            // sets ceil to 10, or 11 in mode 1.
            indexOrder = (int)CameraFlow.Instance.transform.localPosition.y / 20;

            if (indexOrder <= 3)
            {
                if (order[indexOrder] == 0)
                {
                    floor = 0;
                    if (mode == 1)
                    {
                        ceil = 8;
                    }
                    else
                    {
                        ceil = 3;
                    }

                }
                if (order[indexOrder] == 1)
                {
                    floor = 0;
                    if (mode == 1)
                    {
                        ceil = 10;
                    }
                    else
                    {
                        ceil = 8;
                    }

                }
                if (order[indexOrder] == 2)
                {
                    floor = 0;
                    if (mode == 1)
                    {
                        ceil = 11;
                    }
                    else
                    {
                        ceil = 10;
                    }
                }
                if (order[indexOrder] == 3)
                {
                    floor = 0;
                    if (mode == 1)
                    {
                        ceil = 14;
                    }
                    else
                    {
                        ceil = 11;

                    }
                }
            }
            else
            {
                // Once the camera passes y 80, counting stops for good and all later picks use
                // ceil 11.
                isCounting = false;
            }
        }
        else
        {
            floor = 0;
            ceil = 11;

        }

        // Tiers count block types. Multiplying by 5 turns them into pool indices, so ceil 10
        // allows indices 0 to 49.
        floor *= 5;
        ceil *= 5;

        if (ceil == 0)
        {
            ceil = 11;
        }

        // This rerolls until it finds a hidden block whose type differs from the last one. Such a
        // block must exist in the range, or the loop never ends.
        do
        {
            index = UnityEngine.Random.Range(floor, ceil);
            blockType = index / 5;
        }
        while (blocks[index].active || (blockType) == lastType);

        float min = 0;
        float max = 0;

        blockType = index / 5;

        float gemOffsetY = 0;
        float gemChance = 0;
        float rate = 0;

        // There is one row per block type: min x, max x, gem y offset, gem chance and a fifth
        // value. Type 13 is the highest a row exists for.
        float[,] value = new float[,]{
            {-0.2f,0.2f,0,0,2},
            {-0.2f,0.2f,0,0,2},
            {-0.5f,0.5f,0,0,2},

            {-0.2f,0.2f,0.7f,0.2f,0.5f},
            {-0.2f,0.2f,0.9f,0.2f,0.25f},
            {-0.2f,0.2f,1.2f,0.2f,0f},
            {-2.4f,2.4f,1.3f,0.2f,0.3f},
            {-2.4f,2.4f,1.3f,0.2f,0.3f},

            {-1.3f,1.3f,-1.5f,0.2f,0.5f},
            {-1.3f,1.3f,-2.1f,0.2f,0.3f},

            {0,0,0.6f,0.2f,0f},
            {-2.25f,2.25f,1.5f,0.1f,0.5f},
            {-2.25f,2.25f,1.5f,0,0.5f},
            {-2.25f,2.25f,0.7f,0.2f,0.5f},
        };

        min = value[blockType, 0];
        max = value[blockType, 1];
        gemOffsetY = value[blockType, 2];
        gemChance = value[blockType, 3];
        rate = value[blockType, 4];

        bool test = false;
        float random = UnityEngine.Random.Range(min, max);

        float originRoot = root;

        float plus = random - lastX;
        string blockName = blocks[index].name;

        // The first character of the name, read as a digit (1 if it is not one), is the extra
        // height to reserve. With root 20 and a name starting with 3, the block sits at 20 and
        // root becomes 23.
        if (blockType <= 5)
        {
            int number = 1;
            try
            {
                number = int.Parse(blockName[0] + "");
            }
            catch
            {

            }
            originRoot = root;
            this.root += number;
            root = this.root;
        }
        else if (Mathf.Abs(plus) < 0.5f)
        {
            this.root += 1;
            root = this.root;
            originRoot = root;
        }

        // Cannons are forced to x = ±2.5 and mirrored to match the side they are on.
        if (blocks[index].name.Contains("Cannon"))
        {
            float a = UnityEngine.Random.Range(0f, 1f);
            if (a > 0.5f)
            {
                random = 2.5f;

                blocks[index].transform.localScale = new Vector3(-Mathf.Abs(blocks[index].transform.localScale.x), blocks[index].transform.localScale.y, 1);
                blocks[index].transform.localEulerAngles = new Vector3(0, 0, -Mathf.Abs(blocks[index].transform.localScale.z));
            }
            else
            {
                random = -2.5f;

                blocks[index].transform.localScale = new Vector3(Mathf.Abs(blocks[index].transform.localScale.x), blocks[index].transform.localScale.y, 1);
                blocks[index].transform.localEulerAngles = new Vector3(0, 0, Mathf.Abs(blocks[index].transform.localScale.z));

            }
        }

        // Flames are forced to x = ±3, mirrored the opposite way, and reserve one extra unit of
        // height.
        if (blocks[index].name.Contains("Flame"))
        {
            float a = UnityEngine.Random.Range(0f, 1f);
            if (a > 0.5f)
            {
                random = 3f;
                blocks[index].transform.localScale = new Vector3(Mathf.Abs(blocks[index].transform.localScale.x), blocks[index].transform.localScale.y, 1);
                blocks[index].transform.localEulerAngles = new Vector3(0, 0, Mathf.Abs(blocks[index].transform.localScale.z));
            }
            else
            {
                random = -3f;

                blocks[index].transform.localScale = new Vector3(-Mathf.Abs(blocks[index].transform.localScale.x), blocks[index].transform.localScale.y, 1);
                blocks[index].transform.localEulerAngles = new Vector3(0, 0, -Mathf.Abs(blocks[index].transform.localScale.z));

            }
            this.root += 1;
            root = this.root;
        }

        blocks[index].active = true;
        blocks[index].transform.localPosition = new Vector3(random, originRoot);

        lastX = random;
        lastType = blockType;

        // Only large jumps, over 0.7, can place a gem, offset by this block type's gem y.
        if (Mathf.Abs(plus) > 0.7f && UnityEngine.Random.Range(0f, 1f) < gemChance)
        {
            GenerateGem(new Vector3(random, originRoot + gemOffsetY));
        }



        gemChance = UnityEngine.Random.Range(0f, 1f);
        // When a block sits far to one side, a gem is placed 70% of the time at 1.5 on the other
        // side.
        if (gemChance < 0.7f && Mathf.Abs(random) > 1.5f)
        {
            if (random >= 0)
            {
                GenerateGem(new Vector3(-1.5f, originRoot));
            }
            else
            {
                GenerateGem(new Vector3(1.5f, originRoot));
            }
        }

        if (!isBoosting)
        {
            // One of the first two item objects is shown 1.1 to 2 above root. The next item
            // threshold then moves 100 to 159 higher.
            if (_transformPlayer.position.y > rootItem)
            {
                index = UnityEngine.Random.Range(0, 2);
                itemPrefabs[index].active = true;
                random = UnityEngine.Random.Range(-2.5f, 2.5f);
                originRoot = root + UnityEngine.Random.Range(1.1f, 2f);
                itemPrefabs[index].transform.localPosition = new Vector3(random, originRoot);
                rootItem += UnityEngine.Random.Range(100, 160);
                this.root += 1;
            }

        }
        else
        {
            for (int i = 0; i < itemPrefabs.Length; i++)
            {
                itemPrefabs[i].active = false;
            }
        }

        float camRoot = _transformCamera.position.y;

        // Blocks more than 8 below the camera and gems more than 6 below it are hidden, which
        // frees them for reuse.
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].transform.localPosition.y < camRoot - 8)
            {
                blocks[i].active = false;
            }
        }

        for (int i = 0; i < gems.Count; i++)
        {
            if (gems[i].transform.localPosition.y < camRoot - 6)
            {
                gems[i].active = false;
            }
        }
    }

    void GenerateGem(Vector3 pos)
    {
        int index = 0;
        // Same probing as GetSpike. At least one gem must be hidden, or the loop never ends.
        do
        {
            index = UnityEngine.Random.Range(0, gems.Count);
        }
        while (gems[index].active);

        gems[index].active = true;
        gems[index].transform.localPosition = pos;
    }

    private void Update()
    {
        if (Time.timeScale == 0 || !isActivated)
        {
            return;
        }


        // With root at 30, a block is generated once the player passes y 22, and root then moves
        // up by delta.
        if (_transformPlayer.position.y > root - 8)
        {
            Generate(root);
            root += delta;
        }
    }
}
