using System;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.Configuration;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// The adapters of the networks reached through a Java bridge that takes only an ad unit id per
  /// format (AdUnitsCfg); each supports the formats it is made with.
  /// </summary>
  class BridgeAdNet : AdNetworkProviderHelpers {
    class Listener : BaseAdListener {
      public Listener() : base("com.beltelor.unity_bridge.IAdListener") { }
      public event Action loaded, noFill, shown, rewarded, closed;
      [UsedImplicitly] void onLoaded() => invoke(() => loaded);
      [UsedImplicitly] void onNoFill() => invoke(() => noFill);
      [UsedImplicitly] void onShown() => invoke(() => shown);
      [UsedImplicitly] void onRewarded() => invoke(() => rewarded);
      [UsedImplicitly] void onClosed() => invoke(() => closed);

      public Subject<CacheResult> cacheResult() {
        var s = new Subject<CacheResult>();
        loaded += () => s.push(CacheResult.Ad);
        noFill += () => s.push(CacheResult.NoFill);
        return s;
      }
    }

    static AndroidJavaObject java(AdNetwork network, string format, Option<string> unit, Listener listener) =>
      Droid.javaObject(
        $"com.beltelor.{network.ToString().ToLowerInvariant()}_unity_bridge.Ad",
        network.name(), format, unit.get, listener
      );

    class Ad : StandardInterstitial, IStandardRewarded {
      public event Action<bool> adWatched;
      public Ad(AndroidJavaObject java, Listener listener) : base(java) {
        listener.rewarded += () => adWatched?.Invoke(true);
      }
    }

    public static AdNetworkProvider.IFactory factory(
      AdNetwork network, bool banner, bool interstitial, bool rewarded
    ) =>
      new AdNetworkProvider.Factory<AdUnitsCfg>(
        network, new[] { RuntimePlatform.Android },
        initData => createData(initData.cfg.adUnits(network)),
        banner ? (units, type) => {
          var l = new Listener();
          return standardBannerFns(
            network, new StandardBanner(java(network, $"banner-{type}", units.banner, l)), l.cacheResult()
          );
        } : (AdNetworkProvider.Factory<AdUnitsCfg>.CreateBannerFns) null,
        interstitial ? units => {
          var l = new Listener();
          var events = new SingleSubscriberAdEventListeners();
          l.shown += () => events.shown.push(F.unit);
          l.closed += () => events.closed.push(F.unit);
          return standardInterstitialFns(
            network, new Ad(java(network, "interstitial", units.interstitial, l), l), l.cacheResult(), events
          );
        } : (Func<AdUnitsCfg, InterstitialFns>) null,
        rewarded ? units => {
          var l = new Listener();
          return standardRewardedFns(network, new Ad(java(network, "rewarded", units.rewarded, l), l), l.cacheResult());
        } : (Func<AdUnitsCfg, RewardedFns>) null
      );
  }

  class AdMobAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.AdMob, true, true, true);
  }

  class AdBuddizAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.AdBuddiz, false, true, true);
  }

  class AmazonAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.Amazon, true, true, false);
  }

  class AdColonyAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.AdColony, false, true, true);
  }

  class UnityAdsAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.UnityAds, false, true, true);
  }

  class InMobiAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.InMobi, true, true, true);
  }

  class InneractiveAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.Inneractive, true, true, false);
  }

  class MoPubAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.MoPub, true, true, true);
  }

  class SmaatoAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.Smaato, true, true, false);
  }

  class SmaatoVideoAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.SmaatoVideo, false, true, true);
  }

  class MobFoxAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.MobFox, true, true, false);
  }

  class MediaBrixAdNet {
    public static readonly AdNetworkProvider.IFactory factory =
      BridgeAdNet.factory(AdNetwork.Mediabrix, false, true, true);
  }
}
