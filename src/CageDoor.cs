using UnityEngine;

/// <summary>
/// Solid part of a cage; when the player runs into it, the linked CageTrigger breaks the cage.
/// </summary>
public class CageDoor : MonoBehaviour
{
    [SerializeField]
    CageTrigger trigger;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            trigger.Break();
        }
    }
}
