/*
 * Copies Parent's local position in LateUpdate each frame, so this object follows any movement
 * Parent made earlier in that frame.
 */
using UnityEngine;

public class LevelIconsSViewScript : MonoBehaviour 
{
	public Transform Parent;
	
	private Transform _transform;
	
	void Awake()
	{
		_transform = transform;
	}
	
	void LateUpdate()
	{
		_transform.localPosition = Parent.localPosition;
	}
}
