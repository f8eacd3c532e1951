/*
 * Moves a platform in local space to a target over exactly one second, then snaps it there and
 * calls the callback given to Init. Init places and shows the platform; Deinit hides it.
 */
using UnityEngine;
using System;

public class CharPlatformScript : MonoBehaviour {
	
	private Transform _transform;
	private bool _moveFlag;
	private Vector3 _initialPos;
	private Vector3 _moveToPos;
	private float _timer;
	
	private Action _callback;
	
	private void Awake()
	{
		_transform = transform;
	}
	
	public void Init(Vector3 pos, Action callback)
	{
		_callback = callback;	
		_initialPos = pos;
		
		_transform.localPosition = pos;
		gameObject.SetActive(true);
	}
	
	public void Deinit()
	{
		gameObject.SetActive(false);	
	}
	
	public void MoveTo(Vector3 pos)
	{
		// Starts from the current position, so a move begun mid-way continues from where the
		// platform is.
		_initialPos = _transform.localPosition;
		_moveToPos = pos;
		_timer = 0f;
		_moveFlag = true;	
	}
	
	private void Update()
	{
		if(_moveFlag)
		{
			_timer += Time.deltaTime;
			if(_timer >= 1f)
			{
				_timer = 0f;
				_moveFlag = false;
				_transform.localPosition = _moveToPos;
				if(_callback != null)
					_callback();
			}
			else
			{
				// _timer runs from 0 to 1 and is the lerp factor itself, e.g. after 0.25 s the
				// platform is a quarter of the way.
				_transform.localPosition = Vector3.Lerp(_initialPos, _moveToPos, _timer);	
			}
		}
	}
}
