// Stand-in for the AdMob plug-in for Android (banners and interstitials). No ad is ever served:
// every banner and interstitial call is recorded in AdMobAndroid.Calls, and an interstitial is
// never ready, so interstitialReceivedAdEvent is never raised.
using System;
using System.Collections.Generic;

public enum AdMobAndroidAd { phone320x50, tablet300x250, tablet468x60, tablet728x90, smartBanner }

public enum AdMobAdPlacement { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

public static partial class AdMobAndroid
{
    /// <summary>Stand-in recorder: one entry per call, e.g. "createBanner(id,phone320x50,TopCenter)", "hideBanner(true)".</summary>
    public static readonly List<string> Calls = new List<string>();

    public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
        => Calls.Add("createBanner(" + adUnitId + "," + type + "," + placement + ")");

    public static void hideBanner(bool shouldHide) => Calls.Add("hideBanner(" + (shouldHide ? "true" : "false") + ")");

    public static void requestInterstital(string adUnitId) => Calls.Add("requestInterstital(" + adUnitId + ")");

    public static bool isInterstitalReady() => false;

    public static void displayInterstital() => Calls.Add("displayInterstital()");
}

public static partial class AdMobAndroidManager
{
    /// <summary>Never raised: no interstitial is ever received here.</summary>
#pragma warning disable CS0067
    public static event Action interstitialReceivedAdEvent;
#pragma warning restore CS0067
}
