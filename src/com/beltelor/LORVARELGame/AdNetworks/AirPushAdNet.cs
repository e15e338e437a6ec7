/*
 * Builds an Airpush provider factory for Android that supplies only interstitials, passing null
 * for the banner and rewarded builders. Init creates one listener and one AirPushBridge, adds
 * optional log handlers and registers console commands for banners and for every AdType. The
 * interstitial lambda turns listener events into cache results and click or close events, then
 * hands load and show functions to interstitialFns, always using the SMARTWALL type.
 */
using System;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Android.Bindings;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AirPushAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.Airpush;

    /// <summary>
    /// The factory loads and shows only this type; the console commands can still try the other
    /// AdType values.
    /// </summary>
    const AdType interstitialAdType = AdType.SMARTWALL;

    public static readonly AdNetworkProvider.IFactory factory = 
      new AdNetworkProvider.Factory<FactoryData>(
        NETWORK, new[] { RuntimePlatform.Android },
        initData => {
          var cfg = initData.cfg;
          var listener = new AirPushAdListener();
          // The placement id is fixed at 0, and test mode is read once at init.
          var bridge = new AirPushBridge(
            listener, cfg.airPush.appId, cfg.airPush.apiKey, 0,
            LORVARELGame.adNetworkTestMode.value
          );
          if (LORVARELGame.adNetworkLogging.value) setupDebugListeners("listener", listener);

          DConsole.instance.onShow += dc => {
            var console = dc.registrarFor(NETWORK.ToString());
            console.register("Start banner", () => bridge.startBanner());
            console.register("Remove banner", () => bridge.removeBanner());
            // Registers two commands, load and show, for each AdType value.
            foreach (var type in EnumUtils.GetValues<AdType>()) {
              console.register($"Load interstitial {type}", () => bridge.loadInterstitial(type));
              console.register($"Show interstitial {type}", () => bridge.showInterstitial(type));
            }
          };

          return createData(new FactoryData(listener, bridge));
        }, null,
        data => {
          // A new subject is made per interstitial, but its handlers are added to the shared
          // listener and never removed.
          var cacheResult = new Subject<CacheResult>();
          Action loadF = () => data.bridge.loadInterstitial(interstitialAdType);
          // Any cached type counts as Ad, not just SMARTWALL.
          data.adListener.adCached += _ => cacheResult.push(CacheResult.Ad);
          data.adListener.noFill += _ => cacheResult.push(CacheResult.NoFill);
          // This ad network will try to load the interstitial even if one is already cached,
          // and will spawn an error event, which we need to handle.
          data.adListener.adError += (_, msg) => {
            const string expectedError = "smartwall ad available in cache, request ignored.";
            // The match is exact and case-sensitive; any other error text, including a wording
            // change on the Java side, is reported as Fail.
            cacheResult.push(msg == expectedError ? CacheResult.Ad : CacheResult.Fail);
          };

          var events = new SingleSubscriberAdEventListeners();
          data.adListener.adClicked += () => events.clicked.push(F.unit);
          data.adListener.adClosed += () => events.closed.push(F.unit);

          // The report is subscribed before showInterstitial so that click and close events fired
          // during the show reach it.
          return interstitialFns(NETWORK, loadF, report => {
            events.subscribe(report);
            data.bridge.showInterstitial(interstitialAdType);
          }, cacheResult);
        }, null, null
      );

    struct FactoryData {
      public readonly AirPushAdListener adListener;
      public readonly AirPushBridge bridge;

      public FactoryData(AirPushAdListener adListener, AirPushBridge bridge) {
        this.adListener = adListener;
        this.bridge = bridge;
      }
    }

    /// <summary>
    /// Events with a payload log it through log, while payload-free events use logger0 handlers.
    /// </summary>
    static void setupDebugListeners(string prefix, AirPushAdListener listener) {
      listener.adLoaded    += logger0(NETWORK, $"{prefix} adLoaded");
      listener.adClosed    += logger0(NETWORK, $"{prefix} adClosed");
      listener.adCached    += adType => log(NETWORK, $"{prefix} adCached", adType);
      listener.adClicked   += logger0(NETWORK, $"{prefix} adClicked");
      listener.adLoading   += logger0(NETWORK, $"{prefix} adLoading");
      listener.adExpanded  += logger0(NETWORK, $"{prefix} adExpanded");
      listener.adError     += (status, message) => log(
        NETWORK, $"{prefix} adError", $"{status}: {message}"
      );
      listener.noFill      += message => log(NETWORK, $"{prefix} noFill", message);
    }
    
    /// <summary>
    /// The integer position is sent to Java and cast back from Java's onAdCached, so reordering or
    /// inserting values changes which ad type each number means.
    /// </summary>
    public enum AdType {
      SMARTWALL,
      OVERLAY,
      VIDEO,
      APPWALL,
      INTERSTITIAL
    }
  }
}
