/*
 * Keeps the Arrow child facing the main camera about the vertical axis only, and spawns
 * DestroyParticles when the main camera enters its trigger.
 */
using UnityEngine;

public class CameraSphereScript : MonoBehaviour
{
    public Transform Arrow;
    public GameObject DestroyParticles;

	void Start () {
	
	}

	void Update () {
	    Arrow.LookAt(Camera.main.transform.position);
        Arrow.localEulerAngles = new Vector3(0, Arrow.transform.eulerAngles.y, 0);
	}

    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("MainCamera"))
        {
            Instantiate(DestroyParticles, transform.position, Quaternion.identity);
        }
    }
}
