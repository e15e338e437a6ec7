/*
 * Sets up the Epom provider for Android through a Java bridge. EpomAdListener receives the
 * bridge's callbacks as C# events, while EpomBanner and EpomInterstitial wrap Java objects built
 * from the bridge class names. At init the factory creates one banner listener and one
 * interstitial listener, optionally logs their events and adds debug-console actions. It stores
 * both listeners with the config and targeting data in FactoryData. The banner builder creates a
 * non-caching banner per call, and the interstitial builder maps listener events into a
 * cache-result stream and show events.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class EpomAdNet : AdNetworkProviderHelpers {
    /// <summary>
    /// Java interface name that every EpomAdListener passes to BaseAdListener.
    /// </summary>
    public const string AD_LISTENER_INTERFACE 
      = "com.beltelor.epom_unity_bridge.IUnityAdListener";
    
    /// <summary>
    /// Java class names used to build the bridge objects; the constructor arguments in EpomBanner
    /// and EpomInterstitial must match those classes in count and order.
    /// </summary>
    public const string 
      BANNER_CLASS = "com.beltelor.epom_unity_bridge.Banner",
      INTERSTITIAL_CLASS = "com.beltelor.epom_unity_bridge.Interstitial";
    
    public const AdNetwork NETWORK = AdNetwork.Epom;

    /// <summary>
    /// Attaches a logger to each listener event, tagging entries with the prefix; loadingAd also
    /// logs its message.
    /// </summary>
    static void setupDebugListeners(string prefix, EpomAdListener listener) {
      listener.receivedAd += logger0(AdNetwork.Epom, $"{prefix} {nameof(EpomAdListener.receivedAd)}");
      listener.closeAd += logger0(AdNetwork.Epom, $"{prefix} {nameof(EpomAdListener.closeAd)}");
      listener.failedToReceiveAd +=
        logger0(AdNetwork.Epom, $"{prefix} {nameof(EpomAdListener.failedToReceiveAd)}");
      listener.showAdScreen += logger0(AdNetwork.Epom, $"{prefix} {nameof(EpomAdListener.showAdScreen)}");
      listener.loadingAd +=
        message => log(AdNetwork.Epom, $"{prefix} {nameof(EpomAdListener.loadingAd)}", $"message: {message}");
    }
    
    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        AdNetwork.Epom, new[] { RuntimePlatform.Android },
        initData => {
          var deps = initData.deps; 
          var gender = deps.targetingData.gender; var age = deps.targetingData.age;
          var cfg = initData.cfg.epom;
          // Each listener is shared by every banner or interstitial built later, debug-console
          // ones included, so all their events arrive on the same listener.
          var bannerListener = new EpomAdListener();
          var interstitialListener = new EpomAdListener();
          if (LORVARELGame.adNetworkLogging.value) {
            setupDebugListeners("banner", bannerListener);
            setupDebugListeners("interstitial", interstitialListener);
          }
          DConsole.instance.onShow += dc => {
            var reg = dc.registrarFor(AdNetwork_.name(AdNetwork.Epom));
            // These flags live for one console show and are read only when a create action runs,
            // so set the toggles first; the real builders below read cfg instead.
            var isChildrenDirected = false;
            var isFamilyDirected = false;
            var isTopBanner = false;
            // Registers one setter per value in DConsole.bools for each of the three flags.
            foreach (var b in DConsole.bools) {
              reg.register($"children directed={b}", () => isChildrenDirected = b);
              reg.register($"family directed={b}", () => isFamilyDirected = b);
              reg.register($"top banner={b}", () => isTopBanner = b);
            }
            registerBannerDConsole(
              reg, "banner", () => new EpomBanner(
                cfg.bannerPlacementKey, cfg.adServerUrl, isTopBanner,
                cfg.bannerRefreshIntervalInSeconds, isChildrenDirected, isFamilyDirected,
                age, gender, bannerListener
              )
            );
            registerInterstitialDConsole(
              reg, "interstitial", () => new EpomInterstitial(
                cfg.interstitialPlacementKey, cfg.adServerUrl,
                isChildrenDirected, isFamilyDirected,
                age, gender, interstitialListener
              )
            );
          };
          return createData(
            new FactoryData(
              bannerListener, interstitialListener,
              cfg, gender, age
            )
          );
        },
        (data, type) => 
          bannerFnsWithoutCaching(
            AdNetwork.Epom,
            new EpomBanner(
              data.cfg.bannerPlacementKey,
              data.cfg.adServerUrl, type == BannerCfg.Type.Top, 
              data.cfg.bannerRefreshIntervalInSeconds, 
              data.cfg.isChildrenDirected, data.cfg.isFamilyDirected,
              data.age, data.gender, data.bannerListener
            )
          ),
        data => {
          var interstitialListener = data.interstitialListener;
          var interstitial = new EpomInterstitial(
            data.cfg.interstitialPlacementKey, data.cfg.adServerUrl,
            data.cfg.isChildrenDirected, data.cfg.isFamilyDirected,
            data.age, data.gender, interstitialListener
          );
          var interstitialLoaded = new Subject<CacheResult>();
          // The cache result depends on the interstitial's ready state when loadingAd fires: ready
          // gives Ad, otherwise Fail, and there is no NoFill case.
          interstitialListener.loadingAd += _ => interstitialLoaded.push(
            interstitial.ready ? CacheResult.Ad : CacheResult.Fail
          );
          // Only shown and closed are fed here; clicked gets no Epom event.
          var events = new SingleSubscriberAdEventListeners();
          interstitialListener.showAdScreen += () => events.shown.push(F.unit);
          interstitialListener.closeAd += () => events.closed.push(F.unit);
          return standardInterstitialFns(AdNetwork.Epom, interstitial, interstitialLoaded, events);
        },
        null,
        null
      );

    /// <summary>
    /// Holds what init prepares for the builders; the constructor takes gender before age, the
    /// reverse of the field order.
    /// </summary>
    struct FactoryData {
      public readonly EpomAdListener bannerListener;
      public readonly EpomAdListener interstitialListener;
      public readonly Option<Age> age;
      public readonly Option<Gender> gender;
      public readonly EpomCfg cfg;

      public FactoryData(
        EpomAdListener bannerListener, EpomAdListener interstitialListener,
        EpomCfg cfg,
        Option<Gender> gender, Option<Age> age
      ) {
        this.bannerListener = bannerListener;
        this.interstitialListener = interstitialListener;
        this.cfg = cfg;
        this.gender = gender; this.age = age;
      }
    }
  }

  /// <summary>
  /// Exposes the bridge callbacks as C# events; the private handlers below have no C# callers and
  /// are marked as used implicitly, so keep their names to keep them reachable.
  /// </summary>
  public class EpomAdListener : BaseAdListener {
    public EpomAdListener() : base(EpomAdNet.AD_LISTENER_INTERFACE) {}
    public event Action receivedAd;
    public event Action failedToReceiveAd;
    public event Action showAdScreen;
    public event Action closeAd;
    public event Act<string> loadingAd;

    [UsedImplicitly]
// ReSharper disable UnusedMember.Local
    void onLoadingAd(string message) => invoke(() => loadingAd, message);
    [UsedImplicitly]
    void onFailedToReceiveAd() => invoke(() => failedToReceiveAd);
    [UsedImplicitly]
    void onShowAdScreen() => invoke(() => showAdScreen);
    [UsedImplicitly]
    void onCloseAd() => invoke(() => closeAd);
    [UsedImplicitly]
    void onReceivedAd() => invoke(() => receivedAd);
    // ReSharper restore UnusedMember.Local
  }

  public class EpomBanner : StandardBanner {
    /// <summary>
    /// Arguments go to the Java Banner constructor in exactly this order, with age and gender
    /// converted by toJava.
    /// </summary>
    public EpomBanner(
      string adPlacementKey, string adServerUrl, bool isTopBanner, int refreshInterval, 
      bool isChildrenDirected, bool isFamilyDirected,
      Option<Age> age, Option<Gender> gender,
      EpomAdListener listener
    ) : base(new AndroidJavaObject(
      EpomAdNet.BANNER_CLASS,
      adPlacementKey, adServerUrl, isTopBanner, refreshInterval, isChildrenDirected,
      isFamilyDirected, age.toJava(), gender.toJava(), listener
    )) {}

    /// <summary>
    /// Asks the Java banner object by calling its ready method.
    /// </summary>
    public bool ready() => java.Call<bool>("ready");
  }

  public class EpomInterstitial : StandardInterstitial {
    /// <summary>
    /// Same pattern as the banner, without the top flag or refresh interval.
    /// </summary>
    public EpomInterstitial(
      string adPlacementKey, string adServerUrl, bool isChildrenDirected, bool isFamilyDirected,
      Option<Age> age, Option<Gender> gender, EpomAdListener listener
    ) : base(new AndroidJavaObject(
      EpomAdNet.INTERSTITIAL_CLASS, adPlacementKey, adServerUrl, isChildrenDirected,
      isFamilyDirected, age.toJava(), gender.toJava(), listener
    )) {}
  }
}
