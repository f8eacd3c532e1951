/*
 * Orbits the main camera around this object: input x turns it about the object's up axis and input
 * y about its right axis, each by input times speed degrees.
 */
using UnityEngine;

public class FollowingCameraScript : MonoBehaviour {
	
	public Transform ObjectToFollow;
	
	public void TurnCamera(Vector3 turnDir, float speed)
	{
		Camera.main.transform.RotateAround(this.transform.position, this.transform.up, turnDir.x * speed);
		Camera.main.transform.RotateAround(this.transform.position, this.transform.right, turnDir.y * speed);
	}
}
