/*
 * Frees a caged bird once: on a player collision, or when Break is called from CageDoor, it plays
 * a sound, tells BlockGenerator, hides the cage, releases the bird and makes it follow the player.
 */
using UnityEngine;

public class CageTrigger : MonoBehaviour
{
    Rigidbody2D bird;
    Transform mainGame;
    PolygonCollider2D pc;
    BoxCollider2D bc;
    [SerializeField]
    AudioClip breakSFX;

    bool isBroke;

    // Start is called before the first frame update
    void Start()
    {
        bird = transform.GetChild(0).GetComponent<Rigidbody2D>();
        pc = GetComponent<PolygonCollider2D>();
        bc = GetComponent<BoxCollider2D>();
    }

    public void Break()
    {
        // Later collisions and calls do nothing.
        if (isBroke) return;
        SFXPlayer.Instance.PlaySFX(breakSFX, 0.8f);
        BlockGenerator.Instance.SaveBird();
        transform.parent.gameObject.active = false;
        isBroke = true;
        EffectController.Instance.BlowEffect2(transform.position);
        bird.isKinematic = false;
        // The method keeps running after its parent is deactivated. Moving the bird to the scene
        // root lets it stay active and fall under physics.
        bird.transform.SetParent(null);
        Follow();
    }

    void DeactiveCollider()
    {
        pc.enabled = bc.enabled = false;
    }

    void Follow()
    {
        PlayerController.Instance.ActiveFollower(bird.GetComponent<BirdFollow>());
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            Break();
        }
    }
}
