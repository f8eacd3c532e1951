/*
 * Runs a 3-2-1 countdown. Init shows the panel with "3" and plays the label's alpha tween. Each
 * OnNumberFinished lowers the number and replays the tween. At zero it hides the panel and calls
 * the callback.
 */
using UnityEngine;
using System;

public class CountdownPanelScript : MonoBehaviour {
	
	public UILabel Label;
	
	private int _index;
	private Action _callback;
	
	public void Init(Action callback)
	{
		_index = 3;
		_callback = callback;
		
		gameObject.GetComponent<MovePanelScript>().Appear();
		Label.text = _index.ToString();
		Label.GetComponent<TweenAlpha>().ResetToBeginning();
		Label.GetComponent<TweenAlpha>().PlayForward();
	}
	
	public void OnNumberFinished()
	{
		_index --;
		// After "1" finishes the index reaches 0, so "0" is never shown.
		if(_index == 0)
		{
			gameObject.GetComponent<MovePanelScript>().Disappear();	
			_callback();
		}
		else
		{
			Label.text = _index.ToString();
			Label.GetComponent<TweenAlpha>().ResetToBeginning();
			Label.GetComponent<TweenAlpha>().PlayForward();
		}
	}	
}
