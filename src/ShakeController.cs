using UnityEngine;

public class ShakeController : MonoBehaviour
{
	[HideInInspector] private float shakePower;
    public Transform cam;
	/// <summary>
	/// Starts at -1 so nothing moves until Shake is called.
	/// </summary>
	[HideInInspector]private float shakeTimer = -1;
	private float defaultPosX;
	private float defaultPosY;
	private float limit;

	public static ShakeController Instance{ get; set;}


    // Use this for initialization
    void Start()
    {
		if (Instance == null)
			Instance = this;
        defaultPosX = cam.transform.position.x;
        defaultPosY = cam.transform.position.y;
        limit = 0.25f;
    }

	public void Shake(float shakePower, float shakeTimer)
	{
		this.shakePower = shakePower;
		this.shakeTimer = shakeTimer;
	}

	public bool isShaking ()
	{
		// True only while the timer is positive. ShakeScreen still moves once more when the timer
		// is exactly zero.
		if(shakeTimer > 0)
			return true;
		return false;
	}
	private void ShakeScreen()
	{
		if (shakeTimer >= 0)
		{
            // Power 0.05 gives an offset of up to 5 units from the default position, which the
            // camera takes again when the shake ends.
            Vector2 ShakePos = Random.insideUnitCircle * shakePower * 100 ;
            Vector3 camPos = cam.position;
            cam.position = new Vector3(defaultPosX + ShakePos.x, defaultPosY + ShakePos.y, camPos.z);
			shakeTimer -= Time.deltaTime;
			if (shakeTimer < 0)
				cam.position = new Vector3(defaultPosX, defaultPosY, camPos.z);
		}
	}
    // Update is called once per frame
    void Update()
    {
		ShakeScreen ();
    }
}
