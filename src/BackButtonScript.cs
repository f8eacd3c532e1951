/*
 * Forwards NGUI clicks on this object to the callback set by Activate; clicks before that do
 * nothing.
 */
using UnityEngine;
using System;

public class BackButtonScript : MonoBehaviour {
	
	private Action _callback;
	
	public void Activate(Action callback)
	{
		_callback = callback;	
	}
	
	private void OnClick()
	{
		if(_callback != null)
		{
			_callback();
		}
	}
}
