/*
 * Plays a flame particle effect and sets an "Active" animator trigger, either on enable when
 * self-activated or after a delay once a Player-tagged collider enters; isActivated blocks repeats
 * until Deactive resets it.
 */
using UnityEngine;

public class FlameThrowerController : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem firePS;
    [SerializeField] private bool isSelfActivated;
    [SerializeField] private float delay;
    private Animator ani = null;
    private bool isActivated = false;
    void Start()
    {

    }

    void OnEnable()
    {
        // Fetched before the Active call below, which needs the animator.
        ani = GetComponent<Animator>();
        if (isSelfActivated)
        {
            Active();
            isActivated = true;
        }
    }

    public void Active()
    {
        ani.SetTrigger("Active");
        firePS.Play();
    }

    public void Deactive()
    {
        // Cancels a delayed activation still pending from OnTriggerEnter2D.
        CancelInvoke("Active");
        firePS.Stop();
        ani.SetTrigger("Deactive");
        isActivated = false;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (isActivated)
            return;
        if (collision.gameObject.CompareTag("Player"))
        {
            Invoke("Active", delay);
            isActivated = true;
        }
    }

}
