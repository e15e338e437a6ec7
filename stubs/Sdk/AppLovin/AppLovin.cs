// Stand-in for the AppLovin Unity SDK: interstitials and rewarded interstitials, whose events
// go as strings, by name, to the listener object's onAppLovinEventReceived.
using Sdk;
using UnityEngine;

public static class AppLovin {
  static string listener;
  static readonly AdUnit interstitial = new AdUnit("applovin", "interstitial"), rewarded = new AdUnit("applovin", "rewarded");

  static void send(string evt) {
    var go = GameObject.Find(listener ?? "");
    if (go != null) Engine.send(go, "onAppLovinEventReceived", evt);
  }

  public static void SetUnityAdListener(string gameObjectName) => listener = gameObjectName;
  /// <summary>
  /// Does nothing here; the real SDK starts its initialization.
  /// </summary>
  public static void InitializeSdk() { }

  public static void PreloadInterstitial() => interstitial.load(ok => send(ok ? "LOADEDINTER" : "LOADINTERFAILED"));
  public static bool HasPreloadedInterstitial() => interstitial.loaded;
  public static void ShowInterstitial() => interstitial.show(() => send("DISPLAYEDINTER"), () => send("HIDDENINTER"));

  public static void LoadRewardedInterstitial() => rewarded.load(ok => send(ok ? "LOADEDREWARDED" : "LOADREWARDEDFAILED"));
  public static bool IsIncentInterstitialReady() => rewarded.loaded;
  public static void ShowRewardedInterstitial() => rewarded.show(() => send("DISPLAYEDREWARDED"), () => {
    send("REWARDAPPROVED");
    send("REWARDINFOAPPROVED|1|coins|1");
    send("HIDDENREWARDED");
  });
}
