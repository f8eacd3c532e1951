/*
 * Its physics-step and press handlers have empty bodies, so the component has no effect.
 */
using UnityEngine;

public class MoveByPlaneButtonScript : MonoBehaviour 
{
	private bool _isPressed;

	private void FixedUpdate()
	{
	}
			
	void OnPress (bool isDown)
	{
	}
}
