/*
 * Hides its own game object when Deactive is called; Start does nothing.
 */
using UnityEngine;

public class QuitController : MonoBehaviour
{

    void Start()
    {
        
    }

	void Deactive()
	{
		gameObject.SetActive (false);
	}

}
