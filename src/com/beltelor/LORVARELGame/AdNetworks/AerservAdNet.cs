/*
 * Builds an Android-only AerServ ad provider factory. Its init step creates one listener each for
 * banners, interstitials and rewarded ads. It can attach logging to them and registers
 * debug-console commands, then packs the listeners and the AerServ config into FactoryData. The
 * later lambdas read that data to build a Java-backed ad object on each request. Each ad reuses
 * the shared listener of its kind and is wrapped by the standard helper functions, together with a
 * cache-result subject fed from that same listener.
 */
using System;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AerservAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.AerServ;
  
    /// <summary>
    /// The three lambdas after the init step build banner, interstitial and rewarded ads in that
    /// order, judging by what each one constructs.
    /// </summary>
    public static readonly AdNetworkProvider.IFactory factory = 
      new AdNetworkProvider.Factory<FactoryData>(
        NETWORK, new[] { RuntimePlatform.Android },
        initData => {
          var config = initData.cfg.aerserv;
          // Each listener is created once per init and shared by every ad of its kind that the
          // console commands and the later lambdas create, so their events reach every handler
          // attached so far.
          var bannerListener = new AerservAdListener();
          var interstitialListener = new AerservAdListener();
          var rewardedListener = new AerservAdListener();
          // The flag is read only at init, so turning logging on later attaches no log handlers to
          // these listeners.
          if (LORVARELGame.adNetworkLogging.value) {
            setupDebugListeners("banner", bannerListener);
            setupDebugListeners("interstitial", interstitialListener);
            setupDebugListeners("rewarded", rewardedListener);
          }

          // Runs on every console show, so isTopBanner starts as false again each time and is set
          // by the "top banner=True/False" commands before the banner command reads it.
          DConsole.instance.onShow += dc => {
            var console = dc.registrarFor(NETWORK.ToString());
            var isTopBanner = false;
            foreach (var b in DConsole.bools) {
              console.register(
                $"top banner={b}", () => isTopBanner = b
              );
            }
            
            registerBannerDConsole(console, "banner", () => new AerservBanner(
              config.bannerPlacementId, isTopBanner, bannerListener
            ));
            
            // Test mode is read when the command runs, not when the console opens.
            registerInterstitialDConsole(console, "interstitial", () => new AerservInterstitial(
              config.interstitialPlacementId, interstitialListener, LORVARELGame.adNetworkTestMode.value
            ));
            
            registerInterstitialDConsole(console, "rewarded", () => new AerservRewarded(
              config.rewardedPlacementId, rewardedListener, LORVARELGame.adNetworkTestMode.value
            ));
          };
          return createData(new FactoryData(bannerListener, interstitialListener, rewardedListener, config));
        },
        (data, type) => {
          // Any banner type other than Top gives false here.
          var isTopBanner = type == BannerCfg.Type.Top;
          var banner = new AerservBanner(
            data.cfg.bannerPlacementId, isTopBanner, data.bannerListener
          );
          // The cache result comes from the banner listener shared by every banner from this data,
          // so one load event is reported to each banner's subject.
          return standardBannerFns(NETWORK, banner,
            createCacheResult(data.bannerListener));
        }, 
        data => {
          var interstitial = new AerservInterstitial(
            data.cfg.interstitialPlacementId, data.interstitialListener, LORVARELGame.adNetworkTestMode.value
          );
          return standardInterstitialFns(NETWORK, interstitial, createCacheResult(data.interstitialListener));
        }, 
        data => {
          var rewarded = new AerservRewarded(
            data.cfg.rewardedPlacementId, data.rewardedListener, LORVARELGame.adNetworkTestMode.value
          );
          return standardRewardedFns(NETWORK, rewarded, createCacheResult(data.rewardedListener));
        }
      );
    
    
    /// <summary>
    /// Holds the per-init state handed from the init lambda to the banner, interstitial and
    /// rewarded lambdas.
    /// </summary>
    private struct FactoryData {
      public readonly AerservAdListener bannerListener, interstitialListener, rewardedListener;
      public readonly AerservCfg cfg;

      public FactoryData(
        AerservAdListener bannerListener, AerservAdListener interstitialListener, AerservAdListener rewardedListener, 
        AerservCfg cfg
      ) {
        this.bannerListener = bannerListener;
        this.interstitialListener = interstitialListener;
        this.rewardedListener = rewardedListener;
        this.cfg = cfg;
      }
    }
    
    /// <summary>
    /// Passes a Java interface name to the base class. The private on* methods have no C# callers,
    /// are marked as used implicitly, and each forwards to the matching event through invoke.
    /// </summary>
    public class AerservAdListener : BaseAdListener {
      public AerservAdListener() : base("com.beltelor.aerserv_wrapper.IAdListener") { }
      public event Action adLoaded;
      public event Action adFailedToLoad;
      public event Action adReward;
      public event Act<string> otherEvent;
      [UsedImplicitly] void onAdLoaded() => invoke(() => adLoaded);
      [UsedImplicitly] void onAdFailedToLoad() => invoke(() => adFailedToLoad);
      [UsedImplicitly] void onReward() => invoke(() => adReward);
      [UsedImplicitly] void onOtherEvent(string s) => invoke(() => otherEvent, s);
    }

    static void setupDebugListeners(string prefix, AerservAdListener listener) {
      listener.adLoaded        += logger0(NETWORK, $"{prefix} adLoaded");
      listener.adFailedToLoad  += logger0(NETWORK, $"{prefix} adFailedToLoad");
      listener.adReward        += logger0(NETWORK, $"{prefix} adReward");
      // logger0 builds a parameterless handler, so a fresh one is made with the event text in its
      // message and called at once.
      listener.otherEvent      += evt => logger0(NETWORK, $"{prefix} otherEvent | {evt}")();
    }

    class AerservBanner : StandardBanner {
      public AerservBanner(string placement, bool isTopBanner, AerservAdListener listener) : base(
        Droid.javaObject("com.beltelor.aerserv_wrapper.Banner", placement, isTopBanner, listener)
      ) {}
    }

    class AerservInterstitial : StandardInterstitial {
      public AerservInterstitial(string placement, AerservAdListener listener, bool testMode) : base(
        Droid.javaObject("com.beltelor.aerserv_wrapper.AerservInterstitial", placement, listener, testMode)
      ) { }
    }

    /// <summary>
    /// Uses the same Java interstitial class as AerservInterstitial. adWatched is raised with true
    /// on every reward event of its listener and is never raised with false here. Because the
    /// rewarded listener is shared, one reward reaches every AerservRewarded built with it.
    /// </summary>
    class AerservRewarded : AerservInterstitial, IStandardRewarded {
      public event Action<bool> adWatched;
      public AerservRewarded(string placement, AerservAdListener listener, bool testMode) : base(placement, listener, testMode) {
        listener.adReward += () => adWatched?.Invoke(true);
      }
    }

    /// <summary>
    /// Maps a load to CacheResult.Ad and a failed load to CacheResult.Fail. Every call adds two
    /// more handlers to the listener and none are removed.
    /// </summary>
    static Subject<CacheResult> createCacheResult(AerservAdListener listener) {
      var cacheResult = new Subject<CacheResult>();
      listener.adLoaded += () => cacheResult.push(CacheResult.Ad);
      listener.adFailedToLoad += () => cacheResult.push(CacheResult.Fail);
      return cacheResult;
    }
  }
}
