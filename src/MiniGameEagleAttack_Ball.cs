/*
 * Pooled projectile: Active reuses an inactive ball, resets it to its holder's origin, rotates it
 * to the given Euler angles and fires it along its local up axis, returning false if it is already
 * in flight.
 */
using UnityEngine;

public class MiniGameEagleAttack_Ball : MonoBehaviour
{
    private Transform _transform;
    private Rigidbody2D rb;
    private void Start()
    {
        
    }
    public bool Active(float force, Vector3 dir)
    {
        if (_transform == null)
        {
            _transform = transform;
            rb = GetComponent<Rigidbody2D>();
        }

        if (gameObject.activeSelf) return false;
        gameObject.SetActive(true);
        _transform.localPosition = Vector3.zero;
        _transform.localEulerAngles = dir;
        Launch(force);
        return true;
    }
    private void Launch(float force)
    {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = 0;
        // Force is scaled by 20, so the launcher's 2.5 becomes an impulse of 50.
        rb.AddForce(_transform.up * force * 20, ForceMode2D.Impulse);
    }
}
