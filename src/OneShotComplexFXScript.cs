/*
 * Counts FXTime down by frame time and destroys its own GameObject once the value reaches zero or
 * below.
 */
using UnityEngine;

public class OneShotComplexFXScript : MonoBehaviour {

	public float FXTime;

	void Update () 
	{
		FXTime -= Time.deltaTime;

		if(FXTime <= 0)
		{
			Destroy (gameObject);
		}
	}
}
