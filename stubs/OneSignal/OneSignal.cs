// Stand-in for OneSignal (the push-notification service): no notification ever arrives; every
// call is recorded in OneSignal.Calls, and the handler given to Init is kept.
using System.Collections.Generic;

public partial class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    /// <summary>Stand-in recorder: one entry per call, e.g. "Init(appId,googleProjectNumber)".</summary>
    public static readonly List<string> Calls = new List<string>();
    /// <summary>The handler given to Init (a test may call it to deliver a notification).</summary>
    public static NotificationReceived Handler;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
    {
        Calls.Add("Init(" + appId + "," + googleProjectNumber + ")");
        Handler = inNotificationDelegate;
    }
}
