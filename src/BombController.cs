/*
 * A proximity bomb. Each time it is enabled it plays the idle animation that matches
 * instantExplode, and Update fires the matching trigger once the player comes within one unit.
 * isActivated latches so the trigger fires only once. Explode plays the sound, and Deactive clears
 * the latch and hides the object.
 */
using UnityEngine;

public class BombController : MonoBehaviour
{
    Transform player;
    Transform _transform;

    Animator ani;

    [SerializeField]
    bool instantExplode;

    bool isActivated = false;

    [SerializeField]
    AudioClip explodeSFX;

    void Start()
    {
        _transform = transform;
        player = PlayerController.Instance.transform;
        
    }

    private void OnEnable()
    {
        // OnEnable runs before Start and again on every re-enable, so the Animator is fetched here
        // on first use.
        if(ani == null)
        {
            ani = GetComponent<Animator>();
        }
        if (!instantExplode)
        {
            ani.Play("bomb_ani",0);
        }
        else
        {
            ani.Play("bomb_instant_ani",0);
        }
    }

    void Update()
    {
        if(isActivated)
        {
            return;
        }

        if (Vector3.Distance(player.position, _transform.position) < 1f)
        {
            if(!instantExplode)
            {
                ani.SetTrigger("Active");
            }
            else
            {
                ani.SetTrigger("ActiveInstant");

            }
            
            isActivated = true;
        }
    }

    public void Explode()
    {
        SFXPlayer.Instance.PlaySFX(explodeSFX, 1);
    }

    public void Deactive()
    {
        isActivated = false;
        gameObject.active = false;
    }
}
