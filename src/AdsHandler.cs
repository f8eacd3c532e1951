using UnityEngine;
using UnityEngine.Advertisements;
using System;

public class AdsHandler : MonoBehaviour 
{
	public bool IsInitialized;
	
	private static AdsHandler _instance;
	private Action<bool> _callback;

	private string _androidAdsId = "YOUR_ANDROID_GAME_ID";
	private string _iosAdsId = "YOUR_IOS_GAME_ID";

	#region Instance 
	public static AdsHandler instance
    {
        get 
        {
			if(_instance == null)
			{
				Debug.Log("LOAD ADS HANDLER INSTANCE");
				_instance = new GameObject().AddComponent<AdsHandler>();
				_instance.name = "AdsHandlerInstance";					
			}
			return _instance;
        }
    }
	#endregion

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Init()
	{
		if(!Advertisement.isInitialized)
		{
			if(Advertisement.isSupported)
			{
				Debug.Log("UNITY ADS SUPPORTED");
				IsInitialized = true;

				Advertisement.allowPrecache = true;

				#if UNITY_EDITOR || UNITY_ANDROID || UNITY_WP8
				Advertisement.Initialize(_androidAdsId, false);
				#elif UNITY_IPHONE || UNITY_IOS
				Advertisement.Initialize(_iosAdsId, false);
				#endif
			}
			else
			{
				Debug.Log("UNITY ADS NOT SUPPORTED");
			}
		}
	}

	public void ShowAd(Action<bool> callback)
	{
		_callback = callback;

		if(Advertisement.isInitialized)
		{
			if(Advertisement.isReady("rewardedVideoZone")) //IF REWARDED VIDEO
			{
				string zone = "rewardedVideoZone";
				ShowOptions options = new ShowOptions();
				options.pause = true;
				options.resultCallback = OnAdShown;
				Advertisement.Show(zone, options);
			}
			else
			{
				_callback(false);
			}			
		}
		else
		{
			_callback(false);
		}
	}

	public void ShowShortAd(Action<bool> callback)
	{
		_callback = callback;

		if(Advertisement.isInitialized)
		{
			if(Advertisement.isReady("defaultZone"))
			{
				string zone = "defaultZone";
				ShowOptions options = new ShowOptions();
				options.pause = true;
				options.resultCallback = OnAdShown;
				Advertisement.Show(zone, options);
			}
			else
			{
				_callback(false);
			}			
		}
		else
		{
			_callback(false);
		}
	}

	private void OnAdShown(ShowResult res)
	{
		_callback(res == ShowResult.Finished ? true : false);
	}
}
