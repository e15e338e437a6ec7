/*
 * AirPushAdListener takes callbacks under a Java interface name and re-raises them as C# events,
 * with onAdCached turning an int back into an AirPushAdNet.AdType. AirPushBridge creates one Java
 * initializer object from the current activity, the listener and the credentials, and forwards
 * banner and interstitial calls to it by method name, sending the ad type as its int value.
 */
using System;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Android.Bindings;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Utilities;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AirPushAdListener : BaseAdListener {
    public AirPushAdListener() : base("com.beltelor.airpush.IUnityAdListener") { }

    public event Act<string, string> adError;
    public event Act<string> noFill;
    public event Action
      adLoading,
      adLoaded,
      adExpanded,
      adClicked,
      adClosed;
    public event Act<AirPushAdNet.AdType> adCached;

    /// <summary>
    /// The private on* methods have no C# callers and are marked as used implicitly; each forwards
    /// its arguments to the matching event through invoke.
    /// </summary>
    [UsedImplicitly] void onError(string errorType, string msg) => invoke(() => adError, errorType, msg);
    [UsedImplicitly] void onNoFill(string msg) => invoke(() => noFill, msg);
    [UsedImplicitly] void onAdLoading() { invoke(() => adLoading); }
    [UsedImplicitly] void onAdLoaded() { invoke(() => adLoaded); }
    [UsedImplicitly] void onAdExpanded() { invoke(() => adExpanded); }
    [UsedImplicitly] void onAdClicked() { invoke(() => adClicked); }
    [UsedImplicitly] void onAdClosed() { invoke(() => adClosed); }
    /// <summary>
    /// The cast does no range check, so an int outside 0 to 4 becomes an unnamed AdType value.
    /// </summary>
    [UsedImplicitly] void onAdCached(int adType) { invoke(() => adCached, (AirPushAdNet.AdType) adType); }
  }

  public class AirPushBridge {
    /// <summary>
    /// Created once in the constructor; every bridge method calls into this object.
    /// </summary>
    readonly AndroidJavaObject java;

    public AirPushBridge(
      AirPushAdListener listener, int appId, string apiKey, int placementId, bool isTestMode
    ) {
      java = new AndroidJavaObject(
        "com.beltelor.airpush.AirPushInitializer",
        AndroidActivity.current.java, listener, appId, apiKey, placementId, isTestMode
      );
    }

    public void startBanner() => java.Call("startBanner");
    public void removeBanner() => java.Call("removeBanner");
    /// <summary>
    /// The int cast here is the reverse of the cast in onAdCached, so both ends depend on the
    /// enum's declaration order.
    /// </summary>
    public void loadInterstitial(AirPushAdNet.AdType adType) => java.Call("loadInterstitial", (int) adType);
    public void showInterstitial(AirPushAdNet.AdType adType) => java.Call("showInterstitial", (int) adType);
  }
}
