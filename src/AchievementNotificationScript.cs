/*
 * Slides an achievement banner in, holds it for _pauseTime seconds and slides it back out.
 * OnStateChanged runs at each end of the TweenPosition, so _isOpened is true only while the banner
 * is fully shown. IsActive clears once it has slid away.
 */
using UnityEngine;

public class AchievementNotificationScript : MonoBehaviour {
	
	public UISprite Icon;
	public bool IsActive;
	
	private bool _isOpened;
	private float _timer;
	
	private float _pauseTime = 1f;
	
	private void Start()
	{
		gameObject.GetComponent<TweenPosition>().AddOnFinished(OnStateChanged);
	}
	
	private void Update()
	{
		if(_isOpened)
		{
			_timer -= Time.deltaTime;
			if(_timer <= 0)
			{
				// PlayReverse is called again each frame until the reverse run finishes and flips
				// _isOpened back to false.
				gameObject.GetComponent<TweenPosition>().PlayReverse();	
			}
		}
	}
	
	public void Init(AchievementType type)
	{
		Icon.spriteName = ((int)type).ToString();
		_timer = _pauseTime;
		gameObject.GetComponent<TweenPosition>().PlayForward();
		IsActive = true;
	}
	
	private void OnStateChanged()
	{
		_isOpened = !_isOpened;
		if(!_isOpened)
		{
			IsActive = false;	
		}
	}	
}
