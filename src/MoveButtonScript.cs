/*
 * Passes a button's press and release to GameHandler, so movement in the direction set by Left
 * runs only while the button is held.
 */
using UnityEngine;

public class MoveButtonScript : MonoBehaviour {

	public bool Left;
	private bool _isPressed;
	
	void OnPress (bool isDown)
	{
		if(isDown)
		{
			_isPressed = true;
			GameHandler.Instance.SetBelkaMovingActive(true, Left);
		}
		else
		{
			_isPressed = false;
			GameHandler.Instance.SetBelkaMovingActive(false, Left);
		}
	}
}
