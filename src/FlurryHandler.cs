/*
 * Wraps Prime31 Flurry Analytics calls in a singleton. The instance getter finds an existing
 * component or creates a persistent GameObject, and Awake keeps the first instance and destroys
 * later copies. Init starts a session only when the device reports network reachability; otherwise
 * every logging method does nothing. The class also holds a simple seconds timer and fields for
 * play mode, character and target that callers fill in.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryHandler : MonoBehaviour {
	
	public static FlurryHandler instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(FlurryHandler)) as FlurryHandler;
				
				if(_instance == null)
				{
					GameObject go = new GameObject("FlurryHandler");
					DontDestroyOnLoad(go);
					// AddComponent runs Awake at once while _instance is still null, so the new
					// component registers itself and runs Init.
					_instance = go.AddComponent(typeof(FlurryHandler)) as FlurryHandler;
				}
				if(_instance == null)
				{
					Debug.LogError("Problem during the creation of " + typeof(FlurryHandler).ToString());
				}
			}
			return _instance;
		}
	}
	
	public static string iOSKey;
	public static string AndroidKey = "YOUR_ANDROID_KEY_HERE";
	
	public string PlayMode;
	public string PlayCharacter;
	public string PlayTarget;
	
	private bool _isActive;
	private bool _timerStarted;
	private float _timer;
	
	private static FlurryHandler _instance;
	
	private void Awake()
	{
		_timer = 0f;
		if(_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
			_instance.Init();
		}
		else
		{
			// A second instance, e.g. from loading another scene that contains one, destroys
			// itself so only the first remains.
			Destroy(gameObject);
		}
	}
	
	public void Init()
	{
		// Reachability is checked only when Init runs; while _isActive is false, every log and end
		// call is skipped.
		if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			Debug.Log("FLURRY!");
			Prime31.FlurryAnalytics.startSession(AndroidKey, false);
			Prime31.FlurryAnalytics.setLogEnabled(true);
			_isActive = true;
			LogEvent("application_launched", false);
			// This timed event stays open for the whole session and is ended in OnDestroy.
			LogEvent("application_session_time", true);
		}
		else
		{
			_isActive = false;	
		}
	}
	
	private void Update()
	{
		if(_timerStarted)
		{
			_timer += Time.deltaTime;
		}	
	}
	
	public void ActivateFlurryTimer()
	{
		_timer = 0f;
		_timerStarted = true;
	}
	
	public int GetFlurryTimerValue()
	{
		// Stops the timer and returns whole seconds, truncated, e.g. 12.9 returns 12.
		_timerStarted = false;
		return (int)_timer;	
	}
	
	public void LogEvent(string name, Dictionary<string, string> props)
	{
		if(_isActive)
		{
			Prime31.FlurryAnalytics.logEvent(name, props, false);
		}
	}
	
	public void LogEvent(string name, bool isTimed)
	{
		if(_isActive)
		{
			Prime31.FlurryAnalytics.logEvent(name, isTimed);
		}
	}
	
	public void EndTimedEvent(string name)
	{
		if(_isActive)
		{
			Prime31.FlurryAnalytics.endTimedEvent(name);
		}
	}
	
	private void OnDestroy()
	{
		if(_isActive)
		{
			// Closes the session-time event before ending the Flurry session.
			EndTimedEvent("application_session_time");
			Prime31.FlurryAnalytics.onEndSession();
		}
	}
}
