// Stand-in for Unity Ads (UnityEngine.Advertisements): the service initialises, but ads never
// fill: no zone is ever ready, and Show reports Failed through the options' resultCallback.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public partial class ShowOptions
    {
        public bool pause;
        public Action<ShowResult> resultCallback;
        public string gamerSid;
    }

    public static partial class Advertisement
    {
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }
        public static bool allowPrecache { get; set; }
        public static string gameId { get; private set; }
        /// <summary>Stand-in recorder: the zones Show was called for, oldest first.</summary>
        public static readonly List<string> ShowCalls = new List<string>();

        public static void Initialize(string appId, bool testMode = false)
        {
            gameId = appId;
            isInitialized = true;
        }

        public static bool isReady(string zoneId = null) => false;

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            ShowCalls.Add(zoneId);
            options?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
