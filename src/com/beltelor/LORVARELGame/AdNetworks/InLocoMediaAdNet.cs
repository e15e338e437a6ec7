/*
 * Sets up In Loco Media as an Android-only ad network on top of a Java adapter. Init calls the
 * adapter's static init with the app id, the logging flag and, in test mode, a fixed list of test
 * device ids. It also adds a debug console page for manual banner and interstitial checks.
 * InLocoMediaBanner and InLocoMediaInterstitial wrap Java adapter objects that are created on the
 * UI thread, and their listener classes raise the Java callbacks as C# events. The banner creator
 * turns ready and error callbacks into availability results. The interstitial creator gives the
 * waterfall an init action that pushes GotAd or Failure onto a shared subject.
 */
using System;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class InLocoMediaAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.InLocoMedia;

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<Unit>(
        AdNetwork.InLocoMedia, new[] { RuntimePlatform.Android },
        initData => {
          // In test mode the three fixed device ids are passed; otherwise an empty array is sent,
          // not null.
          init(
            initData.cfg.inLocoMedia.appId,
            LORVARELGame.adNetworkLogging.value,
            LORVARELGame.adNetworkTestMode.value ? new[] {
              "TEST_DEVICE_ID_1",
              "TEST_DEVICE_ID_2",
              "TEST_DEVICE_ID_3"
            } : new string[0]
          );

          // Add debug
          DConsole.instance.onShow += dc => {
            var registrar = dc.registrarFor(NETWORK.ToString());

            InLocoMediaBanner banner = null;
            HasObjFn<InLocoMediaBanner> hasBanner = () => F.opt(banner);
            // Each banner type gets its own create action, and every create replaces the banner
            // that the actions below read.
            foreach (var type in bannerTypes)
              registrar.register(
                $"Create Banner {type}",
                () => banner = new InLocoMediaBanner(type)
              );
            registrar.register<InLocoMediaBanner, bool>(
              "Banner Loaded?", hasBanner, b => b.loaded
            );
            registrar.register<InLocoMediaBanner>(
              "Show banner", hasBanner, b => b.onResume()
            );
            registrar.register<InLocoMediaBanner>(
              "Hide banner", hasBanner, b => b.onPause()
            );

            InLocoMediaInterstitial interstitial = null;
            HasObjFn<InLocoMediaInterstitial> 
              hasInterstitial = () => F.opt(interstitial);
            registrar.register(
              "Create interstitial", 
              () => interstitial = new InLocoMediaInterstitial()
            );
            registrar.register<InLocoMediaInterstitial, bool>(
              "Interstitial failed?", hasInterstitial, i => i.failed
            );
            registrar.register<InLocoMediaInterstitial, bool>(
              "Interstitial ready?", hasInterstitial, i => i.ready
            );
            registrar.register<InLocoMediaInterstitial>(
              "Interstitial show", hasInterstitial, i => i.show()
            );
          };
          // Init carries no data forward, which is why the factory is typed on Unit.
          return createData(F.unit);
        },
        new AdNetworkProvider.Factory<Unit>.CreateBannerFns(
          (unit, type) => {
            // adReady pushes Ad and adError pushes Fail. The load action given to bannerFns does
            // nothing, and availability is read from banner.loaded.
            var onAvailabilityChange = new Subject<CacheResult>();
            
            var banner = new InLocoMediaBanner(type);
            registerBannerLogging(banner.listener);
            banner.listener.adReady += () => onAvailabilityChange.push(CacheResult.Ad);
            banner.listener.adError +=
              err => onAvailabilityChange.push(CacheResult.Fail);
            return bannerFns(
              AdNetwork.InLocoMedia, () => { }, () => banner.loaded,
              banner.onResume, banner.onPause, onAvailabilityChange
            );
          }
        ), data => {
          // This subject is shared across runs of init, and each run creates a new interstitial
          // whose ready or error callback pushes onto it.
          var cacheResult = new Subject<IAdStatus<ShowInterstitialFn>>();
          Action init = () => {
            var interstitial = new InLocoMediaInterstitial();
            registerInterstitialLogging(interstitial.listener);

            interstitial.listener.adError += error => {
              cacheResult.push(AdStatus<ShowInterstitialFn>.Failure.generalInstance);
            };
            interstitial.listener.adReady += () => {
              // The shown, closed and clicked handlers are attached only when this show function
              // is called, so callbacks fired earlier are not reported, and each call adds another
              // set of handlers to the same listener.
              var showFn = new ShowInterstitialFn(report => {
                interstitial.listener.adOpened += () => report(AdEvent.Shown);
                interstitial.listener.adClosed += () => report(AdEvent.Closed);
                interstitial.listener.adLeftApplication += () => report(AdEvent.Clicked);
                interstitial.show();
              });

              cacheResult.push(AdStatus<ShowInterstitialFn>.GotAd.a(showFn));
            };
          };
          // The waterfall receives the network, the init action that starts each load, and the
          // stream on which each load's outcome appears.
          return new InterstitialFns(
            AdWaterfallInit.a(AdNetwork.InLocoMedia, init, cacheResult)
          );
        },
        null, null
      );

    static void registerBannerLogging(InLocoMediaBannerListener listener) {
      if (!LORVARELGame.adNetworkLogging.value) return;
      listener.adError += loggerAct<string>(
        NETWORK, "banner  adError"
      );
      listener.adLeftApplication += logger0(
        NETWORK, "banner adLeftApplication"
      );
      listener.adReady += logger0(
        NETWORK, "banner adReady"
      );
    }

    static void registerInterstitialLogging(InLocoMediaInterstitialListener listener) {
      if (!LORVARELGame.adNetworkLogging.value) return;
      listener.adError += loggerAct<string>(
        NETWORK, "interstitial  adError"
      );
      listener.adLeftApplication += logger0(
        NETWORK, "interstitial adLeftApplication"
      );
      listener.adReady += logger0(
        NETWORK, "interstitial adReady"
      );
      listener.adClosed += logger0(
        NETWORK, "interstitial adClosed"
      );
      listener.adOpened += logger0(
        NETWORK, "interstitial adOpened"
      );
    }

    static void init(
      string appId, bool logging, string[] testDeviceIds
    ) {
      // The Java class handle is disposed by the using block right after the static init call.
      using (var jc = Droid.jc("com.beltelor.inlocomedia_unity_adapter.Media"))
        jc.CallStatic("init", appId, logging, testDeviceIds);
    }
  }

  class InLocoMediaBanner {
    /// <summary>
    /// Assigned on the UI thread and read from other callers, which is why it is volatile. Until it
    /// is set, loaded returns false and the pause, resume and load calls do nothing through the
    /// null-conditional.
    /// </summary>
    volatile AndroidJavaObject banner;
    public readonly InLocoMediaBannerListener listener;

    /// <summary>
    /// The Java constructor gets true only for the Top type and false for any other type.
    /// </summary>
    public InLocoMediaBanner(BannerCfg.Type type) {
      listener = new InLocoMediaBannerListener();
      AndroidActivity.runOnUI(() =>
        banner = Droid.jo(
          "com.beltelor.inlocomedia_unity_adapter.Banner",
          listener, type == BannerCfg.Type.Top
        )
      );
    }

    public bool loaded => banner != null && Droid.c<bool>(banner, "isLoaded");

    public void loadAd() {
      banner?.Call("loadAd");
    }

    public void onPause() {
      banner?.Call("onPause");
    }

    public void onResume() {
      banner?.Call("onResume");
    }
  }

  class InLocoMediaInterstitial {
    volatile AndroidJavaObject interstitialAd;
    public readonly InLocoMediaInterstitialListener listener;

    /// <summary>
    /// Both flags are set by handlers that the constructor attaches before the load starts, so they
    /// can never miss the first callback.
    /// </summary>
    public bool ready { get; private set; }
    public bool failed { get; private set; }

    public InLocoMediaInterstitial() {
      listener = new InLocoMediaInterstitialListener();
      listener.adReady += () => ready = true;
      listener.adError += err => failed = true;
      // Creating the Java object and starting the load run on the UI thread, after the listener
      // has been wired.
      AndroidActivity.runOnUI(loadInterstitial);
    }

    void loadInterstitial() {
      var ad = Droid.jo(
        "com.beltelor.inlocomedia_unity_adapter.Interstitial", listener
      );
      // Assigned before loadAd, so a ready callback raised during the load finds the object.
      interstitialAd = ad;
      ad.Call("loadAd");
    }

    public void show() {
      // Show does nothing until ready is true, and because interstitialAd is assigned before
      // loadAd, it is non-null by the time ready turns true.
      if (ready) interstitialAd.Call("show");
    }
  }

  /// <summary>
  /// The base constructor receives the Java interface name. The [UsedImplicitly] methods have no C#
  /// callers and are reached from the Java side, each dropping the adView argument and raising one
  /// event through invoke.
  /// </summary>
  class InLocoMediaBannerListener : BaseAdListener {
    public event Action adReady, adLeftApplication;
    public event Act<string> adError;

    public InLocoMediaBannerListener() :
      base("com.beltelor.inlocomedia_unity_adapter.AdViewListenerInterface") { }

    [UsedImplicitly] void onAdViewReady(AndroidJavaObject adView) =>
      invoke(() => adReady);
    [UsedImplicitly] void onAdLeftApplication(AndroidJavaObject adView) =>
      invoke(() => adLeftApplication);
    /// <summary>
    /// Only the error string is forwarded to adError handlers.
    /// </summary>
    [UsedImplicitly] void onAdError(AndroidJavaObject adView, string error) =>
      invoke(() => adError, error);
  }

  /// <summary>
  /// This class takes the same approach as the banner listener, with the interstitial interface
  /// name and two more callbacks, opened and closed.
  /// </summary>
  class InLocoMediaInterstitialListener : BaseAdListener {
    public event Action adReady, adOpened, adClosed, adLeftApplication;
    public event Act<string> adError;

    public InLocoMediaInterstitialListener() : base(
      "com.beltelor.inlocomedia_unity_adapter.InterstitialListenerInterface"
    ) { }

    [UsedImplicitly] void onAdReady(AndroidJavaObject ad) =>
      invoke(() => adReady);
    [UsedImplicitly] void onAdError(AndroidJavaObject ad, string error) =>
      invoke(() => adError, error);
    [UsedImplicitly] void onAdOpened(AndroidJavaObject ad) =>
      invoke(() => adOpened);
    [UsedImplicitly] void onAdClosed(AndroidJavaObject ad) =>
      invoke(() => adClosed);
    [UsedImplicitly] void onAdLeftApplication(AndroidJavaObject ad) =>
      invoke(() => adLeftApplication);
  }
}
