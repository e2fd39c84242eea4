/*
 * A companion bird that mirrors the player with a delay. Start registers the instance, reports its
 * sprite index to GameController and caches the sprites for that index. Active moves it onto the
 * player with the Hold coroutine, copies the mass, gravity and velocity of a given body, sets its
 * facing and turns it on. While active, Update runs a short wall check that flips its direction.
 * Fly, Set, Dead and Escape all wait for delay before they act.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdFollow : MonoBehaviour
{
    public static BirdFollow Instance { get; set; }

    Rigidbody2D rb;
    Transform _transform;

    Vector3 velocity = Vector3.zero;

    float velY;
    /// <summary>
    /// The sign of velX is the facing; Raycast flips it at walls and Accelerating moves its size
    /// between 125 and 150.
    /// </summary>
    float velX = 125;

    float moveSensitivity = 0.5f;

    [SerializeField]
    SpriteRenderer sr;

    bool isActivated;

    [SerializeField]
    Sprite[] deadSprites;

    [SerializeField]
    Sprite[] playerSprites;

    [SerializeField]
    Sprite[] flapSprites;

    Sprite flapSprite;
    Sprite normalSprite;

    [SerializeField]
    int index;
    int chapter;

    /// <summary>
    /// This stays zero until Active sets it to 0.5, so calls made before activation take effect
    /// without waiting.
    /// </summary>
    float delay;

    Vector3 begin;
    Vector3 mousePos;
    Vector3 toPos;
    float delta;

    bool isHolding = false;

    int accelerateSpeed;

    Vector3 temp;
    bool check;

    private void Start()
    {
        Instance = this;

        _transform = transform;
        rb = GetComponent<Rigidbody2D>();

        GameController.Instance.SetBird(index);

        sr.sprite = playerSprites[index];
        flapSprite = flapSprites[index];
        normalSprite = sr.sprite;
    }

    IEnumerator Hold(Vector3 pos)
    {
        float t = 0.0f;
        float timeToMove = 0.5f;
        while (t < 1.0f)
        {
            // t grows by deltaTime/0.5, so the loop ends after about half a second. Lerping from
            // the current position with a growing t closes more of the remaining gap each frame.
            t += Time.deltaTime / timeToMove;
            _transform.position = Vector3.Lerp(_transform.position, pos, t);
            yield return null;
        }
        // The final snap removes any leftover gap. Only then is the body handed back to physics,
        // which Active had made kinematic.
        _transform.position = pos;
        rb.isKinematic = false;
    }

    /// <summary>
    /// The pos argument is ignored and replaced by the player's position; dir is the facing sign
    /// (+1 or -1) and flips both the horizontal speed and the sprite scale.
    /// </summary>
    public void Active(Vector3 pos, Rigidbody2D rb, Vector3 velocity, int dir)
    {
        pos = PlayerController.Instance.transform.position;

        float t = 0.0f;
        delay = 0.5f;

        StartCoroutine(Hold(pos));

        // StartCoroutine has already run Hold up to its first yield, so the body turns kinematic
        // while Hold is still moving it.
        this.rb.isKinematic = true;
        this.rb.velocity = Vector2.zero;

        this.rb.mass = rb.mass;
        this.rb.gravityScale = rb.gravityScale;
        this.rb.velocity = velocity;
        // velX keeps its magnitude of 125 and only takes the sign of dir.
        velX *= dir;

        _transform.localScale = new Vector3(dir * _transform.localScale.x, 1, 1);
        _transform.localEulerAngles = Vector3.zero;

        isActivated = true;
    }
    
    private void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        if (!isActivated)
        {
            return;
        }
        Raycast();
    }

    void Raycast()
    {
        // NameToLayer gives the layer number, and the shift turns it into a one-bit mask.
        int layerMask = 1 << LayerMask.NameToLayer("Wall");

        // Only the sign of velX matters, because the direction is normalised. The ray reaches 0.4
        // units ahead.
        RaycastHit2D wall = Physics2D.Raycast(_transform.position, new Vector2(1 * velX, 0), 0.4f, layerMask);

        if (wall.collider != null)
        {
            velX = -velX;
            if (index != 5)
                _transform.localScale = new Vector3(-_transform.localScale.x, 1, 1);
        }
    }

    void Move()
    {
        velocity.x = velX * Time.deltaTime;

        velocity.y = Mathf.Min(rb.velocity.y, 5);
        rb.velocity = velocity;
    }

    void Accelerating()
    {
        if (accelerateSpeed > 0)
        {
            // Each call spends 2. Starting from 45, four calls stay above 35 and raise velX to
            // 133, and the next calls lower it by 2 toward 125.
            accelerateSpeed -= 2;
            if (accelerateSpeed > 35)
            {
                velX += 2;
                velX = Mathf.Min(velX, 150);
            }
            else
            {
                velX -= 2;
                velX = Mathf.Max(velX, 125);
            }
        }
    }

    public void Fly()
    {
        // Flap is invoked by name, so renaming it stops this call from working.
        Invoke("Flap", delay);
    }

    public void Set(Vector3 pos, Vector3 vel, int dir)
    {
        if (!isActivated)
        {
            rb.isKinematic = true;
            rb.velocity = Vector2.zero;
            return;
        }
        StartCoroutine(SetPositionAndVelocity(pos, vel, dir));
        
    }

    IEnumerator SetPositionAndVelocity(Vector3 pos, Vector3 vel, int dir)
    {
        yield return new WaitForSeconds(delay);
        // Using the absolute scale lets dir set the facing directly instead of toggling it.
        _transform.localScale = new Vector3(dir * Mathf.Abs(_transform.localScale.x), 1, 1);
        _transform.position = pos;
        rb.velocity = vel;
    }

    void Flap()
    {
        if (!isActivated)
        {
            return;
        }
        if (!isFlapping)
        {
            isFlapping = true;
            StartCoroutine(FlapAnimation());
        }
    }

    bool isFlapping = false;

    IEnumerator FlapAnimation()
    {
        // Four 0.1 s steps alternate flap, normal, flap, normal. The loop exits early if the bird
        // stops being active.
        for (int i = 0; i < 4; i++)
        {
            if (!isActivated)
            {
                yield break;
            }
            if (i % 2 == 0)
            {
                sr.sprite = flapSprite; 
            }
            else
            {
                sr.sprite = normalSprite;
            }
            yield return new WaitForSeconds(0.1f);
        }
        isFlapping = false;
        if (isActivated)
        {
            sr.sprite = normalSprite;
        }
        else
        {
            sr.sprite = deadSprites[index];
        }

    }

    void DoneFlap()
    {
        sr.sprite = normalSprite;
    }

    public void Resurect()
    {
    }

    public IEnumerator Dead()
    {
        yield return new WaitForSeconds(delay); 

        isActivated = false;
        // Freed constraints plus an upward impulse applied up to one unit off centre make the body
        // tumble.
        rb.constraints = RigidbodyConstraints2D.None;

        rb.AddForceAtPosition(new Vector3(0, 0.5f), _transform.position + new Vector3(Random.RandomRange(-1f, 1f), Random.RandomRange(-1f, 1f)), ForceMode2D.Impulse);
        GetComponent<BoxCollider2D>().enabled = false;
        sr.sprite = deadSprites[index];

    }

    public void Escape()
    {
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(delay); 

        Color color = new Color(1, 1, 1, 1);
        Vector3 to = _transform.position;
        Vector3 toScale = new Vector3(0.3f, 0.3f, 1f);

        // The target is 0.35 above the start with x fixed at 0.2. Alpha drops 0.025 per frame, so
        // the fade lasts about 40 frames while the scale eases toward 0.3.
        to.y += 0.35f;

        sr.sprite = deadSprites[index];

        to.x = 0.2f;

        while (color.a > 0)
        {
            sr.color = color;
            color.a -= 0.025f;
            _transform.localScale = Vector3.Lerp(_transform.localScale, toScale, 0.02f);
            _transform.position = Vector3.Lerp(_transform.position, to, 0.1f);
            yield return null;
        }

    }

}
