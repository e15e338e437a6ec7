/*
 * Registers the Appnext ad network for Android through a factory with four callbacks. The init
 * callback starts the Java bridge, hooks debug console entries, and creates one listener for each
 * ad kind. It packs those listeners and the config into FactoryData. The setup callbacks then
 * build banner, interstitial and rewarded ads on those same listener instances. They turn listener
 * callbacks into CacheResult subjects for the shared standard helpers. Because the listeners are
 * shared, each setup call adds more handlers to them.
 */
using System;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class AppNextAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.Appnext;
    /// <summary>
    /// Prefix for every Java class name used by the Appnext wrappers in this folder.
    /// </summary>
    public const string PACKAGE = "com.beltelor.appnext_unity_adapter";

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        AdNetwork.Appnext,
        new[] { RuntimePlatform.Android },
        initData => {
          AppNextCfg config = initData.cfg.appNext;

          // Starts the Java bridge before any Appnext ad object is created below.
          init();

          // Runs each time the console is shown. Each entry builds a fresh listener and ad,
          // separate from the ones in FactoryData, and logs under a "dconsole" name.
          DConsole.instance.onShow += dc => {
            var reg = dc.registrarFor(AdNetwork.Appnext.ToString());
            registerBannerDConsole(reg, "banner", () => {
              var listener = new AppnextBannerListener();
              registerLogger("dconsole banner", listener);
              return new AppnextBanner(false, config.bannerId, listener);
            });

            registerInterstitialDConsole(reg, "interstitial", () => {
              var listener = new AppNextInterstitialAdListener();
              var ad = new AppNextInterstitial(config.interstitialId, listener);
              registerLogger("dconsole interstitial", listener);
              return ad;
            });

            // The rewarded video goes through the interstitial helper. Both its listener and the
            // ad's adWatched are logged.
            registerInterstitialDConsole(reg, "video", () => {
              var listener = new AppNextRewardedVideoAdListener();
              var ad = new AppNextRewardedVideo(config.incentivizedId, listener);
              registerLogger("dconsole video", listener);
              registerLogger("dconsole video", ad);
              return ad;
            });
          };

          // One listener per ad kind. Every ad built from this FactoryData reports through these.
          var bannerListener = new AppnextBannerListener();
          var interstitialListener = new AppNextInterstitialAdListener();
          var incentivizedListener = new AppNextRewardedVideoAdListener();

          // Checked once at init, so turning the flag on later adds no logging to these listeners.
          if (LORVARELGame.adNetworkLogging.value) {
            registerLogger("banner", bannerListener);
            registerLogger("interstitial", interstitialListener);
            registerLogger("incentivized", incentivizedListener);
          }

          return createData(new FactoryData(
            config, interstitialListener, incentivizedListener, bannerListener
          ));
        },
        setupBanners: (data, type) => {
          // The banner goes on top only when the type is Top.
          var banner = new AppnextBanner(type == BannerCfg.Type.Top, data.cfg.bannerId, data.bannerListener);
          var cacheResult = new Subject<CacheResult>();
          data.bannerListener.onLoaded += () => cacheResult.push(CacheResult.Ad);
          // Only the exact error text "No Ads" counts as NoFill; any other error string becomes
          // Fail.
          data.bannerListener.onError += error => cacheResult.push(
            error == "No Ads" ? CacheResult.NoFill : CacheResult.Fail
          );
          return standardBannerFns(AdNetwork.Appnext, banner, cacheResult);
        },
        setupInterstitials: data => {
          // Maps the listener's opened, clicked and closed callbacks to the shown, clicked and
          // closed streams.
          var listeners = new SingleSubscriberAdEventListeners();
          data.interstitialListener.onAdOpened += () => listeners.shown.push(F.unit);
          data.interstitialListener.onAdClicked += () => listeners.clicked.push(F.unit);
          data.interstitialListener.onAdClosed += () => listeners.closed.push(F.unit);
          return standardInterstitialFns(
            AdNetwork.Appnext,
            new AppNextInterstitial(data.cfg.interstitialId, data.interstitialListener),
            cacheResult: registerReporting(data.interstitialListener),
            eventListeners: listeners
          );
        },
        setupRewarded: data => standardRewardedFns(
          AdNetwork.Appnext,
          new AppNextRewardedVideo(data.cfg.incentivizedId, data.incentivizedListener),
          cacheResult: registerReporting(data.incentivizedListener)
        )
      );

    /// <summary>
    /// Carries the config and the listeners from init to the setup callbacks, so ads and reporting
    /// share one set of listener objects.
    /// </summary>
    struct FactoryData {
      public readonly AppNextCfg cfg;
      public readonly AppNextInterstitialAdListener interstitialListener;
      public readonly AppNextRewardedVideoAdListener incentivizedListener;
      public readonly AppnextBannerListener bannerListener;

      public FactoryData(
        AppNextCfg cfg,
        AppNextInterstitialAdListener interstitialListener,
        AppNextRewardedVideoAdListener incentivizedListener,
        AppnextBannerListener bannerListener
      ) {
        this.cfg = cfg;
        this.interstitialListener = interstitialListener;
        this.incentivizedListener = incentivizedListener;
        this.bannerListener = bannerListener;
      }
    }

    /// <summary>
    /// Maps loaded to Ad, no ads to NoFill and any error to Fail, each callback pushing one result
    /// per native event.
    /// </summary>
    static Subject<CacheResult> registerReporting(IAppNextInterstitialAdListener adListener) {
      var cacheResult = new Subject<CacheResult>();
      adListener.onAdLoaded += _ => cacheResult.push(CacheResult.Ad);
      adListener.onNoAds += () => cacheResult.push(CacheResult.NoFill);
      // The error text is dropped; every error counts the same as Fail.
      adListener.onAdError += err => cacheResult.push(CacheResult.Fail);
      return cacheResult;
    }

    /// <summary>
    /// Each log line is tagged with the given name plus the event name, such as "banner
    /// onAdLoaded".
    /// </summary>
    static void registerLogger(string name, IAppNextInterstitialAdListener adListener) {
      adListener.onAdLoaded += loggerAct<string>(NETWORK, $"{name} {nameof(adListener.onAdLoaded)}");
      adListener.onAdClicked += logger0(NETWORK, $"{name} {nameof(adListener.onAdClicked)}");
      adListener.onAdClosed += logger0(NETWORK, $"{name} {nameof(adListener.onAdClosed)}");
      adListener.onAdOpened += logger0(NETWORK, $"{name} {nameof(adListener.onAdOpened)}");
      adListener.onNoAds += logger0(NETWORK, $"{name} {nameof(adListener.onNoAds)}");
      adListener.onAdError += loggerAct<string>(NETWORK, $"{name} {nameof(adListener.onAdError)}");
    }

    static void registerLogger(string name, IAppNextRewardedVideoAdListener adListener) {
      // A rewarded listener is also an interstitial listener, so the common events are logged
      // there and only onVideoEnded is added.
      registerLogger(name, (IAppNextInterstitialAdListener)adListener);
      adListener.onVideoEnded += logger0(NETWORK, $"{name} {nameof(adListener.onVideoEnded)}");
    }

    static void registerLogger(string name, IStandardRewarded ad) {
      ad.adWatched += logger<bool>(NETWORK, $"{name} {nameof(ad.adWatched)}");
    }

    static void registerLogger(string name, AppnextBannerListener adListener) {
      adListener.onLoaded += logger0(NETWORK, $"{name} {nameof(adListener.onLoaded)}");
      adListener.onClick += logger0(NETWORK, $"{name} {nameof(adListener.onClick)}");
      adListener.onError += loggerAct<string>(NETWORK, $"{name} {nameof(adListener.onError)}");
    }

    /// <summary>
    /// Calls the static init on the Java AppNextAdBridge class; the using block releases the class
    /// reference afterwards.
    /// </summary>
    static void init() {
      using (var cls = Droid.jc($"{PACKAGE}.AppNextAdBridge"))
        cls.CallStatic("init");
    }
  }
}
