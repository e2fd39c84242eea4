using UnityEngine;

/// <summary>
/// Keeps the gap pieces ahead of the camera: each child is one piece with its Step trigger and
/// spikes, and a "Heart" child that shows now and then; pieces left behind move to the front.
/// </summary>
public class MiniGame_FlappyDunk_BlockGenerator : MonoBehaviour
{
    public static MiniGame_FlappyDunk_BlockGenerator Instance { get; set; }

    [SerializeField]
    private float distance = 4, gapRange = 1.5f;
    private float nextX = 4;

    private void Start()
    {
        Instance = this;
        for (int i = 0; i < transform.childCount; i++)
        {
            Place(transform.GetChild(i));
        }
    }
    private void Place(Transform piece)
    {
        piece.localPosition = new Vector3(nextX, Random.Range(-gapRange, gapRange));
        nextX += distance;
        piece.Find("Heart").gameObject.SetActive(Random.Range(0f, 1f) < 0.2f);
    }
    private void Update()
    {
        float camX = MiniGame_FlappyDunk_CameraFlow.Instance.transform.position.x;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform piece = transform.GetChild(i);
            if (piece.localPosition.x < camX - 8) Place(piece);
        }
    }
    public void Pass()
    {
        MiniGame_FlappyDunk_GameController.Instance.UpdateScore();
    }
}
