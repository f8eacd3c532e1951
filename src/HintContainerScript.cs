/*
 * Fades a hint in on Init and fades it out by itself 10 seconds later, unless it was started as
 * infinite. Stop rewinds the fade and disables it at once.
 */
using UnityEngine;

public class HintContainerScript : MonoBehaviour
{
	private bool _isInitialized;
	private float _timer;
	private bool _isInfinite;
	
	void Update()
	{
		if (_isInitialized && !_isInfinite)
		{
			_timer -= Time.deltaTime;
			if (_timer <= 0f)
			{
				// Clearing the flag makes the reverse fade play only once.
				_isInitialized = false;
				GetComponent<TweenAlpha>().PlayReverse();
			}
		}
	}
		
	public void Init(bool isInfinite = false)
	{
		GetComponent<TweenAlpha>().enabled = true;
		GetComponent<TweenAlpha>().PlayForward();
		_isInfinite = isInfinite;
		_timer = 10f;
		_isInitialized = true;
	}

	public void Stop()
	{
		GetComponent<TweenAlpha>().ResetToBeginning();
		GetComponent<TweenAlpha>().enabled = false;
	}
}
