using UnityEngine;

/// <summary>
/// Laser piece of a level that a button switches on.
/// </summary>
public class laserController : MonoBehaviour
{
    public void Activate()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("Active");
    }
}
