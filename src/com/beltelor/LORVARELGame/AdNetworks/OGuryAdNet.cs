/*
 * Plugs the Ogury Android ad bridge into the ad-network provider system as a source of
 * interstitials. The init step starts the native bridge once, creates a C# listener and a Java
 * handler that wraps it, can hook logging, registers debug-console commands, and packs all three
 * into FactoryData. The interstitial setup reuses that listener. Loaded events pass through a
 * throttle that holds the cache notice back until SHOW_AD_EVERY has passed since the last show,
 * then re-checks readiness with the native side. Error and no-fill events push failures, and
 * display and close events feed the report given to each show call.
 */
using System;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Extensions;
using UnityEngine;
using com.beltelor.CalroRa.Android;
using Log = com.beltelor.CalroRa.Logger.Log;
using com.beltelor.CalroRa.Android.Bindings;
using com.beltelor.CalroRa.Components.DebugConsole;
using static com.beltelor.LORVARELGame.AdNetworks.AdNetworkProviderHelpers;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class OGuryAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.Ogury;

    public static readonly AdNetworkProvider.IFactory factory = 
    new AdNetworkProvider.Factory<FactoryData>(
      AdNetwork.Ogury, new [] {RuntimePlatform.Android},
      initData => {
        // Reading the lazy value runs the native init and EULA calls only the first time, so every
        // later init gets the same bridge.
        var ogury = OGuryBridge.init.get;
        var listener = new OGuryIAdHandlerBridge();
        // Load and show both pass this one handler, so the callbacks for every request arrive on
        // this single listener.
        var javaListener = OGuryBridge.createAdHandler(listener);
        // For generic logging
        if (LORVARELGame.adNetworkLogging.value) {
          listener.adDisplayed += logger0(NETWORK, nameof(OGuryIAdHandlerBridge.adDisplayed));
          listener.adAvailable += logger0(NETWORK, nameof(OGuryIAdHandlerBridge.adAvailable));
          listener.adClosed += logger0(NETWORK, nameof(OGuryIAdHandlerBridge.adClosed));
          listener.adError += loggerAct<int>(NETWORK, nameof(OGuryIAdHandlerBridge.adError));
          listener.adLoaded += logger0(NETWORK, nameof(OGuryIAdHandlerBridge.adLoaded));
          listener.adNotAvailable += logger0(NETWORK, nameof(OGuryIAdHandlerBridge.adNotAvailable));
        }

        // For debugging
        DConsole.instance.onShow += dc => {
          var reg = dc.registrarFor(NETWORK.ToString());
          reg.register("load", () => ogury.load(javaListener));
          reg.register("can show?", () => ogury.canShow);
          reg.register("show", () => ogury.show(javaListener));
        };

        return createData(new FactoryData(listener, javaListener, ogury));
      },
      setupInterstitials: 
      data => {
        var ogury = data.ogury;
        var cacheResult = new Subject<CacheResult>();
        // Both the adLoaded handler and the show lambda capture this variable. Show writes it, and
        // each loaded event reads its current value when it fires.
        var lastShown = Option<DateTime>.None;
        var listener = data.listener;
        var log = Log.defaultLogger;

        Fn<bool> canShow = () => ogury.canShow;
        // The readiness check runs when the push happens, so a push delayed by the throttle
        // reports Fail if the ad was lost in the meantime.
        Action emitAdFetched = () => cacheResult.push(
          OGuryAdNetHelpers.doubleCheckAdLoaded(canShow, log)
        );
        listener.adLoaded += () =>
          OGuryAdNetHelpers.onAdLoadedEvt(
            lastShown, () => DateTime.Now, emitAdFetched, log
          );
        listener.adError += _ => cacheResult.push(CacheResult.Fail);
        listener.adNotAvailable += () => cacheResult.push(CacheResult.NoFill);

        var events = new SingleSubscriberAdEventListeners();
        listener.adDisplayed += () => events.shown.push(F.unit);
        listener.adClosed += () => events.closed.push(F.unit);

        var javaListener = data.javaListener;
        return interstitialFns(
          NETWORK, 
          loadInterstitial: () => ogury.load(javaListener), 
          showInterstitial: report => {
            // The report is subscribed before show is called, so the displayed and closed events
            // raised by this show reach it.
            events.subscribe(report);
            // Setting the show time here means an ad that loads within SHOW_AD_EVERY after this
            // show is held back by onAdLoadedEvt.
            lastShown = DateTime.Now.some();
            ogury.show(javaListener);
          }, 
          getIsLoaded: canShow, onAvailabilityChange: cacheResult
        );
      }
    );

    /// <summary>
    /// Carries the objects created in init to setupInterstitials, so both steps work with the same
    /// listener, handler and bridge.
    /// </summary>
    [PublicAPI]
    struct FactoryData {
      public readonly OGuryIAdHandlerBridge listener;
      public readonly OGuryAdHandlerBridge javaListener;
      public readonly OGuryBridge ogury;
      public FactoryData(
        OGuryIAdHandlerBridge listener, OGuryAdHandlerBridge javaListener, OGuryBridge ogury
      ) {
        this.listener = listener;
        this.javaListener = javaListener;
        this.ogury = ogury;
      }
    }
  }

  /// <summary>
  /// Nothing in C# calls these methods; [UsedImplicitly] marks them as reached from outside. Each
  /// one forwards to the event of the same name through BaseAdListener.invoke.
  /// </summary>
  class OGuryIAdHandlerBridge : BaseAdListener {
    public OGuryIAdHandlerBridge() : base("com.beltelor.ogury.IAdHandlerBridge") { }

    public event Action
      adAvailable, adNotAvailable, adLoaded, adClosed, adDisplayed;
    public event Act<int> adError;

    [UsedImplicitly] void onAdAvailable() => BaseAdListener.invoke(() => adAvailable);
    [UsedImplicitly] void onAdNotAvailable() => BaseAdListener.invoke(() => adNotAvailable);
    [UsedImplicitly] void onAdLoaded() => BaseAdListener.invoke(() => adLoaded);
    [UsedImplicitly] void onAdClosed() => BaseAdListener.invoke(() => adClosed);
    [UsedImplicitly] void onAdError(int errorCode) => BaseAdListener.invoke(() => adError, errorCode);
    [UsedImplicitly] void onAdDisplayed() => BaseAdListener.invoke(() => adDisplayed);
  }

  class OGuryAdHandlerBridge : Binding {
    public OGuryAdHandlerBridge(AndroidJavaObject java) : base(java) { }
  }

  /// <summary>
  /// Every call is a static Java call. Because the constructor is private, an instance exists only
  /// through init, so holding one means init has run.
  /// </summary>
  class OGuryBridge {
    static readonly AndroidJavaClass java = new AndroidJavaClass(
      "com.beltelor.ogury.OGuryBridge"
    );

    public static readonly LazyVal<OGuryBridge> init = 
    F.lazy(() => {
      java.CallStatic("init");
      java.CallStatic("sendEulaAccepted");
      return new OGuryBridge();
    });

    OGuryBridge() { }
    public static OGuryAdHandlerBridge createAdHandler(OGuryIAdHandlerBridge handler) =>
      new OGuryAdHandlerBridge(java.csjo("createAdHandler", handler));

    public void load(OGuryAdHandlerBridge handler) =>
      java.CallStatic("load", handler.java);

    public bool canShow => java.CallStatic<bool>("canShow");

    public void show(OGuryAdHandlerBridge handler) =>
      java.CallStatic("show", handler.java);
  }

  public class OGuryAdNetHelpers {
    // We don't want to show too often otherwise users might consider us spammy.
    public static readonly Duration SHOW_AD_EVERY = 55.seconds();

    /// <summary>
    /// Example: a show 20 s ago gives a delay of 55 − 20 = 35 s, so the emit is scheduled 35 s
    /// later. A show 70 s ago gives −15 s, so the emit happens now.
    /// </summary>
    public static void onAdLoadedEvt(
      Option<DateTime> lastShown, Fn<DateTime> getNow,
      Action emitAdFetched, ILog log, ITimeContext timeContext = null
    ) {
      // A null context is replaced with the default one, which then schedules any delayed emit.
      timeContext = TimeContext.orDefault(timeContext);

      // Never shown before
      if (lastShown.isNone) emitAdFetched();
      else {
        var now = getNow();
        // Reading the raw value is reached only in this branch, where lastShown has a value.
        var sinceLastShown = (now - lastShown.__unsafeGetValue).toDuration();
        var delay = SHOW_AD_EVERY - sinceLastShown;
        if (delay <= Duration.zero) emitAdFetched();
        else {
          if (log.isDebug()) log.debug(
            $"Delaying push of {OGuryAdNet.NETWORK} ad fetch " +
            $"for {delay}."
          );
          timeContext.after(delay, () => {
            if (log.isDebug()) log.debug("Pushing delayed OGuryAdNet ad fetch.");
            emitAdFetched();
          }, "delay ogury push");
        }
      }
    }

    /// <summary>
    /// Returns Ad only when the native side says it can show; otherwise it logs an error and
    /// returns Fail.
    /// </summary>
    public static CacheResult doubleCheckAdLoaded(Fn<bool> checkIfOguryCanShow, ILog log) {
      var canGetAd = checkIfOguryCanShow();
      if (!canGetAd && log.isError()) log.error(
        $"Got {OGuryAdNet.NETWORK} ad fetched event, but double-checking with " +
        "the ad network returned no ad!"
      );
      return canGetAd ? CacheResult.Ad : CacheResult.Fail;
    }
  }
}
