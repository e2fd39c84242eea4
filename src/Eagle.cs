using UnityEngine;

public class Eagle : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	/// <summary>
	/// Meant to be called by an animation event or other caller; forwards the hit to
	/// IntroController.
	/// </summary>
	public void Attack()
	{
		IntroController.Instance.BirdHurt();
	}
}
