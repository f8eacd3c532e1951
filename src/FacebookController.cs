/*
 * Sends analytics events such as install, activation, ad views and purchases to Facebook App
 * Events, but only on Android and iOS. Every event is wrapped in an action and added to a static
 * queue; Send flushes the queue at once if the SDK is initialized, and otherwise calls FB.Init,
 * whose completion callback flushes it. Start queues a one-time install event guarded by a
 * PlayerPrefs flag and then logs activation, while pause and quit log activation with the pause
 * flag. The friend-selector fields feed an app request whose response is written to the log by
 * Callback.
 */
using UnityEngine;
using Facebook;
using System.Linq;
using System.Collections.Generic;

public class FacebookController : MonoBehaviour
{
    public string FriendSelectorTitle = "Go game";
    public string FriendSelectorMessage = "Go play in very cool game?!";
    /// <summary>
    /// Index 0 is only a label; FriendFilterSelection above 0 adds the filter name at that index.
    /// </summary>
    private string[] FriendFilterTypes = new string[]{"None (default)","app_users","app_non_users"};
    private List<string> FriendFilterGroupNames = new List<string>();
    private List<string> FriendFilterGroupIDs = new List<string>();
    public string FriendSelectorData="{}";
    public string FriendSelectorExcludeIds=string.Empty;
    public string FriendSelectorMax=string.Empty;

    private Texture lastResponseTexture;
    private string lastResponse=string.Empty;
    private bool loggein;
    private int FriendFilterSelection;
    private int NumFriendFilterGroups;
    //static
    public static void AdsShowed(string type, bool success){
        Send (delegate {
            FB.AppEvents.LogEvent ("ShowAds", null,new System.Collections.Generic.Dictionary<string, object>{          
                { "type", type },
                { "success", success ? 1:0 }
            });
        });
    }

    
    static void LogEvent (FBAppEvent gameEvent)
    {
        FB.AppEvents.LogEvent(
            gameEvent.EventName,
            gameEvent.ValueToSum,
            gameEvent.Parameters);
    }

    class FBAppEvent
    {
        public string EventName { get; set; }

        public float? ValueToSum { get; set; }

        public Dictionary<string, object> Parameters { get; set; }
    }

    private void Awake() {
		DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Returns early on iPhone, so purchases are logged only on Android.
    /// </summary>
    public static void Purchased (float priceAmount, string iso, string purchaseId)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return;
		Send (delegate {
			FB.AppEvents.LogPurchase (priceAmount, iso, new System.Collections.Generic.Dictionary<string, object>{
				{"purchase", purchaseId}
			});
		});
    }

    /// <summary>
    /// Static and shared by every instance; emptied only by SendRequest.
    /// </summary>
    static List<System.Action> pendingRequests = new List<System.Action>();
	private System.Collections.IEnumerator Start () {
		// Waits until the end of the first frame before queuing startup events.
		yield return new WaitForEndOfFrame();
		if(Application.platform==RuntimePlatform.Android || Application.platform==RuntimePlatform.IPhonePlayer){
			// The flag is stored right after queuing, so the install event is queued only on the
			// first launch while PlayerPrefs keeps it; it is sent along with the activation flush
			// that follows.
			if(PlayerPrefs.GetInt("fbAppInstall",0)==0){
				pendingRequests.Add(()=>FB.AppEvents.LogEvent("AppInstall", null));
				PlayerPrefs.SetInt("fbAppInstall",1);
			}
			ActivateApp(false);
		}
	}
	
	void OnApplicationPause(bool pause){
		ActivateApp(pause);
	}
	
	void OnApplicationQuit(){
		ActivateApp(true);
	} 
    /// <summary>
    /// pause is false on start and resume and true on pause or quit.
    /// </summary>
    public static void ActivateApp(bool pause){
		Send(()=>{
			FB.AppEvents.LogEvent ("fb_mobile_activate_app",null,new System.Collections.Generic.Dictionary<string, object>{
					{"pause",pause}
				});
			});
	}
	public static void FailedPurchase(){
		Send(()=>{
			FB.AppEvents.LogEvent("FailedPurchase",null);
		});
	} 
    
	public static void CancelledPurchased(){
		Send(()=>{
			FB.AppEvents.LogEvent("CancelledPurchased",null);
		});
	}

	static void CallFBInit(){
		FB.Init(SendRequest, OnHideUnity);		
	}

	/// <summary>
	/// Runs queued actions in the order they were added, then clears the queue.
	/// </summary>
	static void SendRequest(){
		foreach (var request in pendingRequests) {
			request();
		}
		pendingRequests.Clear();
		Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
	}

	/// <summary>
	/// On other platforms the request is dropped without being queued.
	/// </summary>
	static void Send(System.Action request){
		if(Application.platform==RuntimePlatform.Android || Application.platform==RuntimePlatform.IPhonePlayer){
			pendingRequests.Add(request);
			if(FB.IsInitialized)
				SendRequest();
			else{
				try{
					// FB.Init is called again for each Send made before initialization completes;
					// all queued actions wait in the list until its callback runs.
					CallFBInit();
				}catch(System.Exception ex){
					Debug.LogException(ex);
				}
			}
		}
	}

	static void OnHideUnity(bool isGameShown){
		Debug.Log("Is game showing? " + isGameShown);
	}
    
    private void CallFBLogin()
    {
        FB.Login("public_profile,user_friends", LoginCallback);
    }

    private void CallFBLoginForPublish()
    {
        Debug.LogError("TRY FB LOGIN!");
        FB.Login("publish_actions", LoginCallback);
    }

    private void LoginCallback(FBResult result)
    {
    }

    private void CallFBLogout()
    {
        FB.Logout();
    }
    /// <summary>
    /// maxRecipients stays null when FriendSelectorMax is empty or not a number; excludeIds and
    /// each group's ids are comma-separated, and group i needs entries at index i in both group
    /// lists.
    /// </summary>
    private void CallAppRequestAsFriendSelector()
    {
        int? maxRecipients=null;
        if(FriendSelectorMax != string.Empty)
        {
            try{
                maxRecipients = int.Parse(FriendSelectorMax); 
            }
            catch(System.Exception){}
        }
        string[] excludeIds = FriendSelectorExcludeIds == string.Empty ? null : FriendSelectorExcludeIds.Split(',');
        List<object> filters = new List<object>();
        if(FriendFilterSelection > 0)
        {
            filters.Add(FriendFilterTypes[FriendFilterSelection]);
        }
        if(NumFriendFilterGroups > 0)
        {
            for(int i=0; i<NumFriendFilterGroups; i++)
            {
                filters.Add(new FBAppRequestsFilterGroup(
                    FriendFilterGroupNames[i],FriendFilterGroupIDs[i].Split(',').ToList()));
            }
        }
        FB.AppRequest(
            FriendSelectorMessage,
            null,
            filters.Count > 0 ? filters : null,
            excludeIds,
            maxRecipients,
            FriendSelectorData,
            FriendSelectorTitle,
            Callback);
    }



    private void AddReward()
    {
    }
    /// <summary>
    /// Uses the first of error, text or texture that is present, otherwise records an empty
    /// response, and writes the result to the log at error level.
    /// </summary>
    protected void Callback(FBResult result)
    {
        lastResponseTexture = null;
        // Some platforms return the empty string instead of null.
        if (!string.IsNullOrEmpty(result.Error))
        {   
            lastResponse = "Error Response:\n" + result.Error;
        }
        else if (!string.IsNullOrEmpty(result.Text))
        {
            lastResponse = "Success Response:\n" + result.Text;
        }
        else if (result.Texture != null)
        {
            lastResponseTexture = result.Texture;
            lastResponse = "Success Response: texture\n";
        }
        else
        {
            lastResponse = "Empty Response\n";
        }

        Debug.LogError(lastResponse);
    }
}
