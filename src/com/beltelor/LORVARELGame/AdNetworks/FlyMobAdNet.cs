/*
 * Sets up the FlyMob ad network for Android and iPhone through the ad-provider factory. The init
 * step applies the do-not-track and COPPA settings to the SDK, turns on testing in test mode, adds
 * a debug console page, and wraps the FlyMob config in FactoryData. The interstitial step builds
 * an SDK interstitial with a single listener. That listener's callbacks feed a cache-result
 * subject and a single-subscriber event set, and interstitialFns consumes both. Logging handlers
 * join either listener only when ad-network logging is enabled.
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
  public class FlyMobAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.FlyMob;

    /// <summary>
    /// Holds the FlyMob section of the config, taken from initData.cfg.flyMob, so the interstitial
    /// creator can read the zone id later.
    /// </summary>
    struct FactoryData {
      public readonly FlyMobCfg cfg;

      public FactoryData(FlyMobCfg cfg) {
        this.cfg = cfg;
      }
    }

    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        AdNetwork.FlyMob, new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer },
        initData => {
          // Init SDK
          var cfg = initData.cfg.flyMob;
          FlyMob.SetDnt(cfg.doNotTrack);
          FlyMob.SetCoppa(cfg.coppa);
          // Testing is only ever switched on here, so when test mode is off the SDK keeps whatever
          // testing state it already had.
          if (LORVARELGame.adNetworkTestMode.value) FlyMob.SetTesting(true);
          // Add debug
          DConsole.instance.onShow += dc => {
            var registrar = dc.registrarFor(NETWORK.ToString());
            registrar.register("Version", () => FlyMob.VERSION);
            registrar.registerToggle("Coppa", FlyMob.IsCoppa, FlyMob.SetCoppa);
            registrar.registerToggle("Do Not Track", FlyMob.IsDnt, FlyMob.SetDnt);
            registrar.registerToggle("Debug Mode", FlyMob.IsDebugMode, FlyMob.SetDebugMode);
            registrar.registerToggle("Testing", FlyMob.IsTesting, FlyMob.SetTesting);

            // Shared by the console actions below, and hasInterstitial wraps its current value as
            // an option for the load, show and destroy actions.
            FlyMobInterstitial interstitial = null;
            HasObjFn<FlyMobInterstitial> 
              hasInterstitial = () => F.opt(interstitial);
            registrar.register(
              "Create Interstitial", 
              () => {
                interstitial = new FlyMobInterstitial(cfg.interstitialZoneId);
                var listener = new InterstitialListener();
                registerInterstitialLogging(listener);
                interstitial.AddListener(listener);
              }
            );
            registrar.register<FlyMobInterstitial>(
              "Load Interstitial", hasInterstitial, 
              i => i.Load()
            );
            registrar.register<FlyMobInterstitial>(
              "Show Interstitial", hasInterstitial,
              i => i.Show()
            );
            registrar.register<FlyMobInterstitial>(
              "Destroy Interstitial", hasInterstitial,
              i => {
                i.OnDestroy();
                // Clearing the captured variable makes hasInterstitial yield no value after the
                // SDK object is destroyed.
                interstitial = null;
              }
            );
          };
          return createData(new FactoryData(cfg));
        },
        null,
        data => {
          var interstitial = new FlyMobInterstitial(data.cfg.interstitialZoneId);
          // Register a single listener to interstitial, because AddListener/RemoveListener
          // dont work on subsequent calls.
          var listener = new InterstitialListener();
          registerInterstitialLogging(listener);

          // The loaded, failed and expired callbacks become Ad, Fail and Expired results on this
          // subject, which interstitialFns receives as the cache-result stream.
          var cacheResult = new Subject<CacheResult>();
          listener.loaded += () => cacheResult.push(CacheResult.Ad);
          listener.failed += () => cacheResult.push(CacheResult.Fail);
          listener.expired += () => cacheResult.push(CacheResult.Expired);
          interstitial.AddListener(listener);
          
          // The shown, closed and clicked callbacks are pushed here, and events.subscribe in the
          // show function routes them to the report callback given at show time.
          var events = new SingleSubscriberAdEventListeners();
          listener.shown += () => events.shown.push(F.unit);
          listener.closed += () => events.closed.push(F.unit);
          listener.clicked += () => events.clicked.push(F.unit);
          
          // Flag is set on UI thread when done.
          bool uiDone = false;
          // The flag flips only after the UI thread runs this queued action, and the readiness
          // check requires it as well as IsLoaded, so the ad cannot count as ready before then.
          AndroidActivity.runOnUI(() => uiDone = true);

          return interstitialFns(
            AdNetwork.FlyMob, 
            () => interstitial.Load(), report => {
              // The subscription is made before Show, so a shown callback raised during Show still
              // reaches report.
              events.subscribe(report);
              interstitial.Show();
            }, cacheResult,
            () => uiDone && interstitial.IsLoaded()
          );
        }, null, null
      );

    static void registerInterstitialLogging(InterstitialListener listener) {
      // When logging is off this returns before attaching anything, so the listener carries only
      // the handlers added by its caller.
      if (!LORVARELGame.adNetworkLogging.value) return;
      listener.loaded += logger0(AdNetwork.FlyMob, "interstitial loaded");
      listener.failed += logger0(AdNetwork.FlyMob, "interstitial failed");
      listener.shown += logger0(AdNetwork.FlyMob, "interstitial shown");
      listener.clicked += logger0(AdNetwork.FlyMob, "interstitial clicked");
      listener.closed += logger0(AdNetwork.FlyMob, "interstitial closed");
      listener.expired += logger0(AdNetwork.FlyMob, "interstitial expired");
    }

    /// <summary>
    /// Bridges the SDK callback interface to C# events; BaseAdListener.invoke receives a getter
    /// so the current handler list is read at call time.
    /// </summary>
    class InterstitialListener : IFlyMobInterstitialListener {
      public event Action loaded, failed, shown, clicked, closed, expired;
      public void FlyMobInterstitialLoaded() => BaseAdListener.invoke(() => loaded);
      public void FlyMobInterstitialFailed() => BaseAdListener.invoke(() => failed);
      public void FlyMobInterstitialShown() => BaseAdListener.invoke(() => shown);
      public void FlyMobInterstitialClicked() => BaseAdListener.invoke(() => clicked);
      public void FlyMobInterstitialClosed() => BaseAdListener.invoke(() => closed);
      public void FlyMobInterstitialExpired() => BaseAdListener.invoke(() => expired);
    }
  }
}
