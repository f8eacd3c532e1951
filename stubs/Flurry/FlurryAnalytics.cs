// Stand-in for Prime31.FlurryAnalytics (the Flurry analytics plug-in): nothing is sent; every call
// is recorded in FlurryAnalytics.Logged.
using System.Collections.Generic;

namespace Prime31
{
    public partial class FlurryAnalytics
    {
        /// <summary>One recorded call: Method is the plug-in method's name; Name its event name or key.</summary>
        public partial class Call
        {
            public string Method;
            public string Name;
            public Dictionary<string, string> Parameters;
            public bool IsTimed;
            public override string ToString() => Method + " " + Name;
        }

        /// <summary>Stand-in recorder: every call, oldest first.</summary>
        public static readonly List<Call> Logged = new List<Call>();

        public static void startSession(string apiKey, bool enableCrashReporting = false)
            => Logged.Add(new Call { Method = "startSession", Name = apiKey });

        public static void setLogEnabled(bool shouldEnable)
            => Logged.Add(new Call { Method = "setLogEnabled", Name = shouldEnable ? "true" : "false" });

        public static void logEvent(string eventName, bool isTimed = false)
            => Logged.Add(new Call { Method = "logEvent", Name = eventName, IsTimed = isTimed });

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
            => Logged.Add(new Call { Method = "logEvent", Name = eventName, Parameters = new Dictionary<string, string>(parameters), IsTimed = isTimed });

        public static void endTimedEvent(string eventName)
            => Logged.Add(new Call { Method = "endTimedEvent", Name = eventName });

        public static void onEndSession() => Logged.Add(new Call { Method = "onEndSession" });
    }
}
