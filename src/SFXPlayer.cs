/*
 * Plays music and sound effects through one AudioSource, which every method shares and which is
 * reached through the static Instance that Start sets. Each playing method fetches the component
 * if the serialized field is empty, so calls work even before a field is assigned. Music sits in
 * the source's clip slot and loops, while effects go through PlayOneShot on the same source.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class SFXPlayer : MonoBehaviour {

	public static SFXPlayer Instance { get; set; }
	[SerializeField]
	private AudioSource audio;
	public AudioClip clickSFX;

	void Start()
	{
		// Set on every Start with no null check, so the last SFXPlayer to start becomes the
		// Instance.
		Instance = this;
	}

	public AudioSource GetAudioSource()
	{
		return audio;
	}

	public void PlayClickSFX()
	{
		if (audio == null)
			audio = GetComponent<AudioSource> ();
		// The click plays at a fixed 0.1 scale of the source's volume.
		audio.PlayOneShot (clickSFX, 0.1f);
	}


	public void PlaySFX(AudioClip clip, bool isLooped)
    {
		if (audio == null)
			audio = GetComponent<AudioSource> ();
		// PlayOneShot ignores loop, and the shared source's loop belongs to the music, so a non-looped
		// effect leaves it as it is.
		if (isLooped)
			audio.loop = isLooped;
        audio.PlayOneShot(clip);
    }

	public void PlayMusic(AudioClip clip, float vol)
    {
		if (audio == null)
			audio = GetComponent<AudioSource> ();
        audio.clip = clip;
        audio.volume = vol;
        audio.loop = true;
        audio.Play();
    }

    public void Stop()
    {
		if (audio == null)
			audio = GetComponent<AudioSource> ();
        StartCoroutine(StopMusic());
    }

	private IEnumerator StopMusic()
	{
		float volume = audio.volume;
		// Fades from the current volume by 0.05 per frame, so a full volume of 1 takes about 20
		// frames; then the source stops and the volume goes back to 1 for the next track.
		while (volume > 0)
		{
			volume -= 0.05f;
			audio.volume = volume;
			yield return null;
		}
		audio.Stop ();
		audio.volume = 1f;
	}

	public void PlaySFX(AudioClip clip, float vol)
	{
		if (audio == null)
			audio = GetComponent<AudioSource> ();
		audio.PlayOneShot(clip, vol);
	}

	public void PlaySFXDelay(AudioClip clip, float delay, bool isLooped)
	{
		if (audio == null)
			audio = GetComponent<AudioSource> ();
		StartCoroutine (Play (clip, delay, isLooped));
	}

	private IEnumerator Play(AudioClip clip, float delay, bool isLooped)
	{
		// Waits delay seconds, then plays through the bool overload, so a looped request also sets
		// the shared source's loop flag.
		yield return new WaitForSeconds (delay);
		PlaySFX (clip, isLooped);
	}
}
