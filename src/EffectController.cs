/*
 * Plays pooled visual effects at given local positions for callers using Instance. Each pooled
 * method takes the first idle entry in its array, plays it and moves it to the position; if every
 * entry is busy, the request is dropped. BlowEffect plays a gem burst together with a blow burst.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{

	public static EffectController Instance { get; set; }
	

	[SerializeField]
	ParticleSystem[] blowPS;

	[SerializeField]
	ParticleSystem[] gemPS;

	[SerializeField]
	ParticleSystem[] feathers;

	[SerializeField]
	ParticleSystem blow2PS;

	[SerializeField]
	GameObject speedLine;

	[SerializeField]
	GameObject[] explodeFX;

	// Use this for initialization
	void Start()
	{
		Instance = this;
	}

	public void BlowEffectFeather(Vector3 pos)
	{
		for (int i = 0; i < feathers.Length; i++)
		{
			if (!feathers[i].isPlaying)
			{
				feathers[i].Play();
				feathers[i].transform.localPosition = pos;
				break;
			}
		}
	}

	public void BlowEffectBoom(Vector3 pos, float scale)
	{
		for (int i = 0; i < explodeFX.Length; i++)
		{
			// An inactive object counts as free; its scale takes the same value on x and y and
			// keeps z at 1.
			if (!explodeFX[i].active)
			{
				explodeFX[i].active = true;
				explodeFX[i].transform.localPosition = pos;
				explodeFX[i].transform.localScale = new Vector3(scale, scale, 1);
				break;
			}
		}
	}
	public void BlowEffect4(Vector3 pos)
	{
		// Always reuses the fifth blow system and restarts it even mid-play, so blowPS needs at
		// least five entries.
		blowPS[4].Play();
		blowPS[4].transform.localPosition = pos;
	}

	public void BlowEffect2(Vector3 pos)
	{
		for (int i = 0; i < blowPS.Length; i++)
		{
			if (!blowPS[i].isPlaying)
			{
				blowPS[i].Play();
				blowPS[i].transform.localPosition = pos;
				break;
			}
		}
	}

	public void BlowEffect3(Vector3 pos)
	{
		blow2PS.Play();
		blow2PS.transform.localPosition = pos;
	}

	public void BlowEffect(Vector3 pos)
	{
		GemEffect(pos);
		for (int i = 0; i < blowPS.Length; i++)
		{
			if (!blowPS[i].isPlaying)
			{
				blowPS[i].Play();
				blowPS[i].transform.localPosition = pos;
				break;
			}
		}
	}

	public void GemEffect(Vector3 pos)
	{
		for (int i = 0; i < gemPS.Length; i++)
		{
			if (!gemPS[i].isPlaying)
			{
				gemPS[i].Play();
				gemPS[i].transform.localPosition = pos;
				break;
			}
		}
	}

	public void ActiveSpeedLine()
	{
		speedLine.active = true;
	}

	public void DeactiveSpeedLine()
	{
		speedLine.active = false;
	}
}
