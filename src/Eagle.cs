using UnityEngine;

public class Eagle : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	/// <summary>
	/// Forwards the hit to IntroController.
	/// </summary>
	public void Attack()
	{
		IntroController.Instance.BirdHurt();
	}
}
