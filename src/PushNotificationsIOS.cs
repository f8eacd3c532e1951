using UnityEngine;
#if UNITY_5
using UnityEngine.SocialPlatforms;
#endif

public class PushNotificationsIOS : MonoBehaviour
{
}
