/*
 * Fires physics bodies out of a cannon along its right direction, timed against Animator triggers.
 * Start gathers the Rigidbody2D of every child of the second child transform, whose position also
 * serves as the muzzle. The first qualifying trigger contact starts one of two things: a single
 * shot of the touching box or sphere, or, with shootOnSight, an endless round-robin volley.
 * didShoot makes only the first contact or StartShooting call take effect. Grab marks one gathered
 * body for the volley to skip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonShooter : MonoBehaviour
{
    Animator ani;
    int nextIndex = 0;
    bool didShoot = false;

    [SerializeField]
    List<Rigidbody2D> spheres = new List<Rigidbody2D>();


    [SerializeField]
    bool canInteract = true;

    [SerializeField]
    bool shootOnSight = false;

    [SerializeField]
    AudioClip cannnonSFX;

    int grabbedIndex = -1;
    void Start()
    {
        ani = GetComponent<Animator>();
        Transform t = transform.GetChild(1);
        for (int i = 0; i < t.GetChildCount(); i++)
        {
            spheres.Add(t.GetChild(i).GetComponent<Rigidbody2D>());
        }
    }

    public IEnumerator Shoot(Rigidbody2D rb)
    {
        // Velocity and rotation are cleared and the body is hidden before the teleport, so it
        // leaves the muzzle moved only by the impulse.
        rb.velocity = Vector2.zero;
        rb.rotation = 0;
        rb.angularVelocity = 0;
        rb.gameObject.active = false;
        rb.transform.position = transform.GetChild(1).position;
        ani.SetTrigger("Ready");

        yield return new WaitForSeconds(0.6f);

        SFXPlayer.Instance.PlaySFX(cannnonSFX, 0.8f);
        rb.gameObject.active = true;
        rb.AddForce(transform.right * 20 , ForceMode2D.Impulse);
        yield return new WaitForSeconds(0.4f);
        ani.SetTrigger("Shoot");
    }

   

    public IEnumerator Shoot()
    {
        ani.SetTrigger("Ready");
        ani.SetBool("shootOnSight", shootOnSight);
        yield return new WaitForSeconds(0.5f);

        // The muzzle position is read once, so moving the cannon mid-volley does not move the
        // spawn point.
        var pos = transform.GetChild(1).position;
        while (true)
        {
            // The grabbed body is skipped after waiting one frame. With three bodies and
            // grabbedIndex 1, the cannon fires 0, skips 1, fires 2, then wraps to 0.
            if (nextIndex == grabbedIndex)
            {
                nextIndex++;
                if (nextIndex >= spheres.Count)
                    nextIndex = 0;
                yield return null;
            }
            else
            {
                Rigidbody2D rb = spheres[nextIndex];
                nextIndex++;
                if (nextIndex >= spheres.Count)
                    nextIndex = 0;
                rb.velocity = Vector2.zero;
                rb.rotation = 0;
                rb.angularVelocity = 0;
                rb.gameObject.active = false;
                rb.transform.position = pos;

                yield return new WaitForSeconds(0.5f);

                SFXPlayer.Instance.PlaySFX(cannnonSFX, 0.8f);
                rb.gameObject.active = true;
                rb.AddForce(transform.right * 30, ForceMode2D.Impulse);
            }
        }
    }

    public void Grab(Rigidbody2D rb)
    {
        if (canInteract)
        {
            for(int i=0;i<spheres.Count;i++)
            {
                // If rb is not in the list, grabbedIndex keeps its previous value.
                if(spheres[i].Equals(rb))
                {
                    grabbedIndex = i;
                    break;
                }
            }
        } 
    }

    public void StartShooting()
    {
        didShoot = true;
        StartCoroutine(Shoot());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (didShoot)
            return;
        if (!shootOnSight)
        {
            if (collision.gameObject.name.Contains("Box") || collision.gameObject.name.Contains("Sphere"))
            {
                didShoot = true;
                StartCoroutine(Shoot(collision.GetComponent<Rigidbody2D>()));
            }
        }
        else
        {
            if (collision.gameObject.name.Contains("Player"))
            {
                didShoot = true;
                StartCoroutine(Shoot());
            }
        }
    }

    
}
