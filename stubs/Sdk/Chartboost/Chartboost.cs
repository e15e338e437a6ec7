// Stand-in for the Chartboost Unity SDK (ChartboostSDK): settings, the Chartboost component and
// its static events; interstitials and rewarded videos cached and shown at the default location.
using System;
using Sdk;
using UnityEngine;

namespace ChartboostSDK {
  public class CBLocation {
    public static readonly CBLocation Default = new CBLocation("Default");
    readonly string name;
    CBLocation(string name) { this.name = name; }
    public override string ToString() => name;
  }

  public enum CBImpressionError { Internal, NoAdFound }
  public enum CBClickError { Internal }

  public class CBSettings {
    public static readonly CBSettings Instance = new CBSettings();
    public void SetIOSAppId(string id) { }
    public void SetIOSAppSecret(string secret) { }
    public void SetAndroidAppId(string id) { }
    public void SetAndroidAppSecret(string secret) { }
    public void SetAmazonAppId(string id) { }
    public void SetAmazonAppSecret(string secret) { }
    public void SetAndroidPlatformIndex(int index) { }
  }

  public class Chartboost : MonoBehaviour {
    public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadRewardedVideo, didFailToLoadInPlay;
    public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didClickInterstitial,
      didCacheInterstitial, didDisplayInterstitial, didDismissRewardedVideo, didCloseRewardedVideo, didClickRewardedVideo,
      didCacheRewardedVideo, didDisplayRewardedVideo, didCacheInPlay;
    public static event Action<CBLocation, CBClickError> didFailToRecordClick;
    public static event Action<CBLocation, int> didCompleteRewardedVideo;

    static readonly AdUnit interstitial = new AdUnit("chartboost", "interstitial"), rewarded = new AdUnit("chartboost", "rewarded");
    /// <summary>
    /// Ignored here. With auto-caching on, the real SDK caches again after a show; this stub never
    /// does.
    /// </summary>
    public static void setAutoCacheAds(bool autoCache) { }

    public static void cacheInterstitial(CBLocation l) => interstitial.load(ok => {
      if (ok) didCacheInterstitial?.Invoke(l); else didFailToLoadInterstitial?.Invoke(l, CBImpressionError.NoAdFound);
    });
    public static bool hasInterstitial(CBLocation l) => interstitial.loaded;
    public static void showInterstitial(CBLocation l) =>
      interstitial.show(() => didDisplayInterstitial?.Invoke(l), () => {
        didDismissInterstitial?.Invoke(l);
        didCloseInterstitial?.Invoke(l);
      });

    public static void cacheRewardedVideo(CBLocation l) => rewarded.load(ok => {
      if (ok) didCacheRewardedVideo?.Invoke(l); else didFailToLoadRewardedVideo?.Invoke(l, CBImpressionError.NoAdFound);
    });
    public static bool hasRewardedVideo(CBLocation l) => rewarded.loaded;
    public static void showRewardedVideo(CBLocation l) => rewarded.show(() => didDisplayRewardedVideo?.Invoke(l), () => {
      didCompleteRewardedVideo?.Invoke(l, 1);
      didDismissRewardedVideo?.Invoke(l);
      didCloseRewardedVideo?.Invoke(l);
    });
  }
}
