/*
 * Counts a time in seconds down each frame, shows the remainder on a label and calls the stored
 * callback once it reaches zero.
 */
using UnityEngine;
using System;

public class ActivityTimerScript : MonoBehaviour {
	
	public UILabel TimerLabel;
	
	private Action _onTimerEnded;
	private bool _isActivated;
	private float _time;
	
	public void ActivateTimer(float time, Action callback)
	{
		_onTimerEnded = callback;
		
		_time = time;
		_isActivated = true;
	}
	
	public void StopTimer()
	{
		_isActivated = false;
	}
	
	public void ResetTimer()
	{
		_onTimerEnded();
	}
	
	private void Update()
	{
		if(_isActivated)
		{
			_time -= Time.deltaTime;
			if(_time <= 0f)
			{
				// _isActivated stays true here, so the callback fires on every frame after zero
				// until StopTimer or a new ActivateTimer.
				ResetTimer();
			}
			else
			{
				// Optional digits drop leading zeros, e.g. 3.456 shows "3.46" and 0.5 shows ".5".
				TimerLabel.text = _time.ToString("##.##");
			}
		}
	}
}
