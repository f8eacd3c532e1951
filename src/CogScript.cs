/*
 * Spins the object about its local z axis at Speed degrees per second, turning the negative way
 * unless Clockwise is set.
 */
using UnityEngine;

public class CogScript : MonoBehaviour {
	
	public bool Clockwise;
	public float Speed;
	
	private Transform _transform;
	
	private void Start()
	{
		_transform = transform;	
	}
	
	private void Update()
	{
		_transform.localEulerAngles += (!Clockwise ? -1 : 1) * Vector3.forward * Speed * Time.deltaTime;
	}
}
