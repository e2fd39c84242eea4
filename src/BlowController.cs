using UnityEngine;

public class BlowController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Restores the spawn scale before hiding, so the pooled blast starts at full size next time.
    /// </summary>
    void Deactive()
    {
        transform.localScale = new Vector3(0.2334973f,0.2334973f, 1);
        gameObject.active = false;
    }
    
}
