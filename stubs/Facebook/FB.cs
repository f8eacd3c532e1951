// Stand-in for the Facebook SDK (sign-in, app requests, app events). There is no Facebook here:
// FB.Init calls back at once and marks the SDK initialised; nobody is ever logged in; Login and
// AppRequest answer with a cancelled result; every app event is recorded in FB.AppEvents.Logged.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate(FBResult result);

    public partial class FBResult
    {
        public FBResult(string text, string error = null) { Text = text; Error = error; }
        public string Text { get; }
        public string Error { get; }
        public Texture Texture { get; }
    }

    public partial class FBAppRequestsFilterGroup
    {
        public FBAppRequestsFilterGroup(string name, List<string> user_ids) { this.name = name; this.user_ids = user_ids; }
        public string name;
        public List<string> user_ids;
    }

    public static partial class FB
    {
        const string Cancelled = "{\"cancelled\":true}";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;
        /// <summary>How often Init was called (stand-in recorder).</summary>
        public static int InitCount;

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            InitCount++;
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void Login(string scope = "", FacebookDelegate callback = null) => callback?.Invoke(new FBResult(Cancelled));

        public static void Logout() { }

        public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
            => callback?.Invoke(new FBResult(Cancelled));

        public static partial class AppEvents
        {
            /// <summary>One recorded call: Method is "LogEvent", "LogPurchase" or "ActivateApp".</summary>
            public partial class Call
            {
                public string Method;
                public string Name;
                public float? ValueToSum;
                public string Currency;
                public Dictionary<string, object> Parameters;
                public override string ToString() => Method + " " + Name;
            }

            /// <summary>Stand-in recorder: every app event sent, oldest first.</summary>
            public static readonly List<Call> Logged = new List<Call>();

            public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
                => Logged.Add(new Call { Method = "LogEvent", Name = logEvent, ValueToSum = valueToSum, Parameters = parameters });

            public static void LogPurchase(float logPurchase, string currency = "USD", Dictionary<string, object> parameters = null)
                => Logged.Add(new Call { Method = "LogPurchase", Name = "purchase", ValueToSum = logPurchase, Currency = currency, Parameters = parameters });

            public static void ActivateApp() => Logged.Add(new Call { Method = "ActivateApp", Name = "activate_app" });
        }
    }
}
