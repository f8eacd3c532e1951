/*
 * Calls CheckTouch every frame while the game has started and is not paused; CheckTouch has an
 * empty body.
 */
using UnityEngine;

public class ShootSpaceObjectsScript : MonoBehaviour 
{
	void Update()
	{
		if(GameHandler.Instance.GameStarted && !GameHandler.Instance.GamePaused)
		{
			CheckTouch();
		}
	}

	private void CheckTouch()
	{
	}
}
