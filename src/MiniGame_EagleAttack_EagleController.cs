using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pooled eagle group: its children are the birds, placed in lanes when the group enters. The
/// group is in play while its object is active.
/// </summary>
public class MiniGame_EagleAttack_EagleController : MonoBehaviour
{
    [SerializeField]
    private float top = 6, laneWidth = 0.6f;
    private float fallSpeed;
    private int alive;
    private bool isFull;

    /// <summary>
    /// Returns false when the group is already in play, so the generator can try another one.
    /// </summary>
    public bool Active(List<int> lanes, float fallSpeed, float x)
    {
        if (gameObject.activeSelf) return false;
        gameObject.SetActive(true);
        this.fallSpeed = fallSpeed;
        transform.position = new Vector3(x, top);
        // Child i takes lane lanes[i], lanes being 0 to 3 from left to right; spare children hide.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform bird = transform.GetChild(i);
            bird.gameObject.SetActive(i < lanes.Count);
            if (i < lanes.Count) bird.localPosition = new Vector3((lanes[i] - 1.5f) * laneWidth, 0);
        }
        alive = lanes.Count;
        isFull = alive == 4;
        return true;
    }

    public void Run()
    {
        if (!gameObject.activeSelf) return;
        // Falls a fixed step per frame, like the rest of the mini game.
        transform.position -= new Vector3(0, fallSpeed);
        if (transform.position.y < MiniGameEagleAttack_Launcher.Instance.transform.position.y)
        {
            Dead();
            MiniGameEagleAttack_GameController.Instance.GameOver();
        }
    }

    public void Dead()
    {
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.tag.StartsWith("Ball")) return;
        // The bird hit is the showing one nearest the ball.
        Transform hit = null;
        float x = collision.transform.position.x;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform bird = transform.GetChild(i);
            if (bird.gameObject.activeSelf && (hit == null || Mathf.Abs(bird.position.x - x) < Mathf.Abs(hit.position.x - x))) hit = bird;
        }
        if (hit == null) return;
        collision.gameObject.SetActive(false);
        hit.gameObject.SetActive(false);
        MiniGameEagleAttack_Launcher launcher = MiniGameEagleAttack_Launcher.Instance;
        launcher.StartCoroutine(launcher.LightOn(0));
        MiniGameEagleAttack_GameController.Instance.UpdateScore();
        if (--alive > 0) return;
        if (isFull) MiniGameEagleAttack_GameController.Instance.CollectConcrate();
        Dead();
    }
}
