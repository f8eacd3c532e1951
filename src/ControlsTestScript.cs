/*
 * Pushes this object's rigidbody with the arrow keys. On the frame a key goes down, it adds an
 * acceleration force of `speed` along the main camera's forward, back, left or right axis, turned
 * into world space so the push follows where the camera faces.
 */
using UnityEngine;

public class ControlsTestScript : MonoBehaviour
{
    Vector3 dir;
    float speed = 350;

	// Update is called once per frame
	void Update ()
    {
        // GetKeyDown is true only on the frame of the press, so holding a key gives one push. Keys
        // pressed on the same frame each add their own push.
        if (Input.GetKeyDown("up"))
        {
            dir = Camera.main.transform.TransformDirection(new Vector3(0f, 0f, 1f));
            this.rigidbody.AddForce(dir * speed, ForceMode.Acceleration);
        }

        if (Input.GetKeyDown("down"))
        {
            dir = Camera.main.transform.TransformDirection(new Vector3(0f, 0f, -1f));
            this.rigidbody.AddForce(dir * speed, ForceMode.Acceleration);
        }

        if (Input.GetKeyDown("left"))
        {
            dir = Camera.main.transform.TransformDirection(new Vector3(-1f, 0f, 0f));
            this.rigidbody.AddForce(dir * speed, ForceMode.Acceleration);
        }

        if (Input.GetKeyDown("right"))
        {
            dir = Camera.main.transform.TransformDirection(new Vector3(1f, 0f, 0f));
            this.rigidbody.AddForce(dir * speed, ForceMode.Acceleration);
        }
    }
}
