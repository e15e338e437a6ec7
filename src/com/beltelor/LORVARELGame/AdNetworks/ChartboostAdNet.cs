/*
 * Builds the Chartboost provider factory for Android. The init step configures the SDK and creates
 * its host object. It also wires optional logging, debug-console actions and sound muting. It
 * returns a FactoryData whose interstitial listeners are fed from Chartboost's static events. The
 * interstitial and rewarded builders then turn cache calls and SDK callbacks into CacheResult
 * streams and show functions, and no banner builder is given. Automatic caching is turned off, so
 * ads load only when a cache function runs.
 */
using System;
using ChartboostSDK;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class ChartboostAdNet : AdNetworkProviderHelpers {
    public static readonly AdNetworkProvider.Factory<FactoryData> factory =
      new AdNetworkProvider.Factory<FactoryData>(
        AdNetwork.Chartboost, new[] { RuntimePlatform.Android },
        initData => {
          var cfg = initData.cfg;
          // The same id and signature are written for iOS, Android and Amazon, so one config entry
          // serves every store build.
          CBSettings.Instance.SetIOSAppId(cfg.chartboost.appId);
          CBSettings.Instance.SetIOSAppSecret(cfg.chartboost.appSignature);
          CBSettings.Instance.SetAndroidAppId(cfg.chartboost.appId);
          CBSettings.Instance.SetAndroidAppSecret(cfg.chartboost.appSignature);
          CBSettings.Instance.SetAmazonAppId(cfg.chartboost.appId);
          CBSettings.Instance.SetAmazonAppSecret(cfg.chartboost.appSignature);
          // The platform index is 1 when UNITY_AMAZON_REGULAR is set and 0 otherwise.
          CBSettings.Instance.SetAndroidPlatformIndex(Defines.UNITY_AMAZON_REGULAR ? 1 : 0);
          
          // We still need to init it to work with it.
          var cb = new GameObject("Chartboost").AddComponent<Chartboost>();
          // Kept across scene loads so the SDK component and its callbacks outlive the scene that
          // created it.
          Object.DontDestroyOnLoad(cb.gameObject);
          
          // Logging handlers are attached only if the flag is on at init; turning it on later adds
          // nothing.
          if (LORVARELGame.adNetworkLogging.value) {
            Fn<string, Action<CBLocation>> locationLogger = 
              prefix => logger<CBLocation>(AdNetwork.Chartboost, prefix);
            Chartboost.didFailToLoadInterstitial 
              += create2PLog<CBImpressionError>("didFailToLoadInterstitial");
            Chartboost.didDismissInterstitial += locationLogger("didDismissInterstitial");
            Chartboost.didCloseInterstitial += locationLogger("didCloseInterstitial");
            Chartboost.didClickInterstitial += locationLogger("didClickInterstitial");
            Chartboost.didCacheInterstitial += locationLogger("didCacheInterstitial");
            Chartboost.didFailToRecordClick 
              += create2PLog<CBClickError>("didFailToRecordClick");
            Chartboost.didFailToLoadRewardedVideo 
              += create2PLog<CBImpressionError>("didFailToLoadRewardedVideo");
            Chartboost.didDismissRewardedVideo += locationLogger("didDismissRewardedVideo");
            Chartboost.didCloseRewardedVideo += locationLogger("didCloseRewardedVideo");
            Chartboost.didClickRewardedVideo += locationLogger("didClickRewardedVideo");
            Chartboost.didCacheRewardedVideo += locationLogger("didCacheRewardedVideo");
            Chartboost.didCompleteRewardedVideo 
              += create2PLog<int>("didCompleteRewardedVideo");
            Chartboost.didCacheInPlay += locationLogger("didCacheInPlay");
            Chartboost.didFailToLoadInPlay
              += create2PLog<CBImpressionError>("didFailToLoadInPlay");
          }
          // With auto-caching off, Chartboost loads only when cacheInterstitial or
          // cacheRewardedVideo is called, as the builders below and the debug console do.
          Chartboost.setAutoCacheAds(false);
          
          var location = CBLocation.Default;
          // Actions are registered each time the console is shown, and all of them use the default
          // location.
          DConsole.instance.onShow += dc => {
            var reg = dc.registrarFor(AdNetwork.Chartboost.ToString());
            reg.register("Cache Interstitial", 
              () => Chartboost.cacheInterstitial(location));
            reg.register("Has Interstitial?",
              () => Chartboost.hasInterstitial(location));
            reg.register("Show Interstitial", 
              () => Chartboost.showInterstitial(location));
            reg.register("Cache Rewarded Video",
              () => Chartboost.cacheRewardedVideo(location));
            reg.register("Has Rewarded Video?",
              () => Chartboost.hasRewardedVideo(location));
            reg.register("Show Rewarded Video",
              () => Chartboost.showRewardedVideo(location));
          };
          
          // Starts unmuted; muted while an interstitial or a rewarded video is displayed.
          var disableGameSound = RxRef.a(false);
          Chartboost.didDisplayInterstitial += _ => disableGameSound.value = true;
          Chartboost.didDisplayRewardedVideo += _ => disableGameSound.value = true;
          Chartboost.didCloseInterstitial += _ => disableGameSound.value = false;
          Chartboost.didCloseRewardedVideo += _ => disableGameSound.value = false;
          
          // The first signal is a new false ref that nothing here changes; only the sound signal
          // moves.
          var signals = new AdNetworkSignals(
            RxRef.a(false), disableGameSound
          );
          
          var data = new FactoryData(cfg.chartboost.moreExpensiveThanBanner);
          // These handlers feed FactoryData's interstitial listeners, which the interstitial show
          // function subscribes to; shown is pushed from didDismissInterstitial.
          Chartboost.didClickInterstitial += _ => data.interstitial.clicked.push(F.unit);
          Chartboost.didCloseInterstitial += _ => data.interstitial.closed.push(F.unit);
          Chartboost.didDismissInterstitial += _ => data.interstitial.shown.push(F.unit);
          return createData(data, signals);
        },
        null,
        data => {
          var location = CBLocation.Default;
          var cacheResult = new Subject<CacheResult>();
          // Every successful cache pushes Ad, and any load failure pushes Fail whatever the error.
          Chartboost.didCacheInterstitial += _ => cacheResult.push(CacheResult.Ad);
          Chartboost.didFailToLoadInterstitial += (_, __) => cacheResult.push(CacheResult.Fail); 
          return interstitialFns(
            AdNetwork.Chartboost, 
            () => Chartboost.cacheInterstitial(location),
            report => {
              // Subscribing before showInterstitial lets the click, close and dismiss events of
              // this show reach report.
              data.interstitial.subscribe(report);
              Chartboost.showInterstitial(location);
            },
            cacheResult,
            () => Chartboost.hasInterstitial(location)
          );
        },
        data => {
          var location = CBLocation.Default;
          var cacheResult = new Subject<CacheResult>();
          Chartboost.didCacheRewardedVideo += _ => cacheResult.push(CacheResult.Ad);
          // NoAdFound maps to NoFill so empty inventory is told apart from other errors; any other
          // error, such as a network failure, gives Fail.
          Chartboost.didFailToLoadRewardedVideo += (_, error) => cacheResult.push(
            error == CBImpressionError.NoAdFound 
              ? CacheResult.NoFill 
              : CacheResult.Fail
          );
          return rewardedFns(
            AdNetwork.Chartboost, 
            () => Chartboost.cacheRewardedVideo(location),
            () => Future<bool>.async((p, f) => {
              Action<CBLocation, int> completed = (loc, reward) => p.tryComplete(true);
              Action<CBLocation> dismiss = loc => p.tryComplete(false);
              Chartboost.didCompleteRewardedVideo += completed;
              Chartboost.didDismissRewardedVideo += dismiss;
              Chartboost.showRewardedVideo(location);
              // Both handlers are removed once the future completes, so handlers from earlier
              // shows don't stay attached to the static events.
              f.onComplete(_ => {
                Chartboost.didCompleteRewardedVideo -= completed;
                Chartboost.didDismissRewardedVideo -= dismiss;
              });
            }),
            cacheResult,
            () => Chartboost.hasRewardedVideo(location)
          );  
        },
        null
      );

    public const AdNetwork NETWORK = AdNetwork.Chartboost;

    /// <summary>
    /// Builds a two-argument logger whose message is the location, a colon and the second value,
    /// e.g. "&lt;location&gt;: 5" for a reward of 5.
    /// </summary>
    static Action<CBLocation, A> create2PLog<A>(string prefix) {
      var l = logger<string>(AdNetwork.Chartboost, prefix);
      return (loc, err) => l($"{loc}: {err}");
    }

    /// <summary>
    /// Created once at init and passed to the builders; interstitial carries the click, close and
    /// shown events used by the show function.
    /// </summary>
    public struct FactoryData {
      public readonly OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner;
      public readonly SingleSubscriberAdEventListeners interstitial;

      public FactoryData(OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner) {
        this.moreExpensiveThanBanner = moreExpensiveThanBanner;
        interstitial = new SingleSubscriberAdEventListeners();
      }
    }
  }
}
