/*
 * Moves the camera rig and a rising spike hazard, driven by flags that other scripts set through
 * the public methods on the static Instance. FixedUpdate places the camera in one of three modes:
 * side-scrolling, free follow, or height-only tracking that climbs when the player nears the top.
 * Update, skipped while paused or inactive, pushes the spike upward and keeps it from falling too
 * far below the camera. Neither loop runs until Active or ContinueCamera sets isActivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFlow : MonoBehaviour
{
	private Transform _transform;
	public Transform _transformPlayer;
	public Transform _transformSpike;

	public static CameraFlow Instance { get; set; }

	//camera flow properties
	private bool isActivated;
	private float speed = 0.02f;
	private bool isOff;

	private float spikeSpeed = 0.014f;
	private bool isSideScroll;
	private float scrollSpeed = 2;
	private float defaultScrollSpeed = 1.9f;
	private bool canFollowPlayer;
	private bool isSpikeActivated = true;

	private int chapter;
	private int level;

	//special level
	private bool isBoostModeActivated;

	private Vector3 pivot;

	private int step = 1;

	private float posX;
	private float delta;
	void Start()
    {
		Instance = this;
		_transform = transform;
		chapter = PlayerPrefs.GetInt("Chapter", 1);
		level = PlayerPrefs.GetInt("Level", 1);
		// Chapter 4 from level 9 on scrolls at 2.25 units per second instead of 1.9.
		if (chapter == 4 && level >= 9)
		{
			defaultScrollSpeed = 2.25f;
		}
	}
	public void StopCamera()
	{
		isActivated = false;
	}

	public void ContinueCamera()
	{
		Active();
	}

	public void ResetPosition()
	{
		_transform.position = Vector3.zero;
	}

	public float GetSpikeSpeed()
	{
		return spikeSpeed;
	}

	public void SetSpeed()
	{
		spikeSpeed += 0.001f;
	}

	public void ActiveFollowCam()
	{
		canFollowPlayer = true;
	}

	public void DeactiveFollowCam()
	{
		canFollowPlayer = false;
	}

	public void ActiveSideScroll()
	{
		pivot = _transform.position;
		isSideScroll = true;
	}
	public void DeactiveSideScroll()
	{
		isSideScroll = false;
	}
	public void Active()
	{
		isActivated = true;
	}
	public void Deactive()
	{
		isActivated = false;

		// When the game reports a zoomed-out view, the spike stays where it is instead of easing
		// back.
		if (GameController.Instance.isZoomOut())
		{
			return;
		}

		StartCoroutine(ReturnSpike());
	}

	public void Return()
	{
		StartCoroutine(ReturnSpike());
	}

	IEnumerator ReturnSpike()
	{
		// The target is 3.88 units below the camera's world y, applied as the spike's local y.
		// Each frame closes 1.5% of the remaining gap for about two seconds, so the spike slows as
		// it nears the target and may not fully reach it.
		float min = _transform.position.y - 3.88f;
		float timer = 2;
		while (timer > 0)
		{
			timer -= Time.deltaTime;
			_transformSpike.localPosition = Vector3.Lerp(_transformSpike.localPosition, new Vector3(0, min), 0.015f);
			yield return null;
		}
	}
	public void ActiveBoostMode()
	{
		isBoostModeActivated = true;
		// Vector3.Lerp clamps its factor to 1, so a speed of 5 makes height tracking snap straight
		// to the target.
		speed = 5;
	}

	public void DeactiveBoostMode()
	{
		speed = 0.02f;
		isBoostModeActivated = false;
	}

	public void DeactiveSpike()
	{
		isSpikeActivated = false;
	}

	public void ActiveSpike()
	{
		isSpikeActivated = true;
	}
	public void TurnOffSPike()
	{
		isOff = true;
	}
	public void TurnOnSpike()
	{
		isOff = false;
	}

	private void FixedUpdate()
	{
		if (!isActivated)
		{
			return;
		}

		if (isSideScroll)
		{
			var pos = _transform.position;
			var playerPos = _transformPlayer.position;

			float playerX = playerPos.x;
			float cameraX = pos.x;
			scrollSpeed = defaultScrollSpeed;
			// If the player is at least 1 unit left of the camera, the camera scrolls right at
			// constant speed. Otherwise it eases toward 1.2 units ahead of the player and keeps
			// its own y.
			if (playerX <= cameraX - 1)
			{
				_transform.position += new Vector3(scrollSpeed, 0) * Time.smoothDeltaTime;
			}
			else
			{
				_transform.position = Vector3.Lerp(_transform.position, new Vector3(_transformPlayer.position.x + 1.2f, _transform.position.y), 0.2f);
			}
		}
		else
		{
			if (canFollowPlayer)
			{
				_transform.position = Vector3.Lerp(_transform.position, _transformPlayer.position, 0.09f);
			}
			else
			{
				Vector3 target = _transformPlayer.position;
				// Only height is tracked, because x and z are zeroed. The camera moves only while
				// the player is above a point 2 units below it: camera 10 and player 7 give d = -1
				// and no move, while player 9 gives d = 1.
				float d = target.y - _transform.position.y + 2;
				target.x = 0;
				target.z = 0;
				if (d > 0)
				{
					_transform.position = Vector3.Lerp(_transform.position, target, speed);
				}
			}
		}
	}

	public void SetDelta(float sp, float del)
	{
		delta = del;
		spikeSpeed = sp;
	}
	void Update()
    {
		if (Time.timeScale == 0)
		{
			return;
		}
		if (!isActivated)
		{
			return;
		}

		if (isSideScroll)
		{
		}
		else
		{
			if(isOff == false)
			{
				if ((int)_transform.localPosition.y > 30 * step)
				{
					step++;
				}

				if (isSpikeActivated)
				{
					// The spike's rise is added per frame, not per second.
					_transformSpike.position += new Vector3(0, spikeSpeed);
				}

				Vector3 minSpikePos = Vector3.zero;
				// SetDelta's delta lowers this floor further; the clamp also zeroes the spike's x
				// and z.
				minSpikePos.y = _transform.position.y - 3.88f - delta;
				if (_transformSpike.position.y < minSpikePos.y)
				{
					_transformSpike.position = minSpikePos;
				}
			}
		}
	}
}
