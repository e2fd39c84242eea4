using UnityEngine;

/// <summary>
/// Holds a serialized reference to a laserController that no method reads.
/// </summary>
public class LaserTipController : MonoBehaviour
{
    [SerializeField]
    private laserController ctr;
    void Start()
    {
    }
}
