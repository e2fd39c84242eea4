using UnityEngine;

/// <summary>
/// Follows the bird's x while active, keeping its own height.
/// </summary>
public class MiniGame_FlappyDunk_CameraFlow : MonoBehaviour
{
    public static MiniGame_FlappyDunk_CameraFlow Instance { get; set; }

    private bool isActivated;

    private void Start()
    {
        Instance = this;
    }
    public void Active()
    {
        isActivated = true;
    }
    public void Deactive()
    {
        isActivated = false;
    }
    private void Update()
    {
        if (!isActivated) return;
        // The bird stays 1.2 units left of the screen centre.
        Vector3 pos = transform.position;
        pos.x = MiniGame_FlappyDunk_PlayerController.Instance.GetPosition().x + 1.2f;
        transform.position = pos;
    }
}
