/*
 * Builds ad network providers from a registry of per-network factories. Each Factory checks
 * platform support, then reads config and a dev pref to decide which ad kinds (banners,
 * interstitials, rewarded, offerwall) to enable, and turns off any kind the network has no setup
 * function for. If anything remains, or the network is force-initialized, the network's
 * initializer is wrapped in one lazy value that every enabled kind's setup function is mapped
 * over. A force-initialized network evaluates that lazy value at once. The resulting
 * AdNetworkProvider only holds these lazy function sets plus UI/sound signals derived from the
 * initializer's result. Exceptions during creation are logged, reported to analytics as a failed
 * init, and turned into none.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using UnityEngine;
using System.Linq;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Utilities;
using static com.beltelor.CalroRa.Data.PrefVal;
using LORVARELConfig = com.beltelor.LORVARELGame.Configuration.LORVARELConfig;
using ILog = com.beltelor.CalroRa.Logger.ILog;
using static com.beltelor.CalroRa.Extensions.AnyExts;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public sealed class AdNetworkProvider : IAdNetworkProvider {
    /// <summary>
    /// Developer override: networks in this set are force-initialized, and unlike the config's
    /// force list they also get every ad kind their factory can set up, with banners placed at
    /// Bottom.
    /// </summary>
    public static readonly PrefVal<ImmutableHashSet<AdNetwork>> devForceInitAdNetworks =
      player.hashSet(
        "AdNetworkProvider_devForceInitAdNetworks_v2", AdNetwork_.serializedRW
      );

    // vv WARNING! APPENDING ONLY PLEASE!!! vv //
    public static readonly ImmutableList<IFactory> factories = locally(() => {
      // Each entry pairs an AdNetwork value with its factory; create is called per factory, and a
      // factory returns none when its network should not be set up.
      var b = ImmutableList.CreateBuilder<IFactory>();
      b.Add(TestAdNet.factory);
      b.Add(FlyMobAdNet.factory);
      b.Add(AdMobAdNet.factory);
      b.Add(AdBuddizAdNet.factory);
      b.Add(AmazonAdNet.factory);
      b.Add(AppLovinAdNet.factory);
      b.Add(AdColonyAdNet.factory);
      b.Add(ChartboostAdNet.factory);
      b.Add(RevMobAdNet.factory);
      b.Add(UnityAdsAdNet.factory);
      b.Add(EpomAdNet.factory);
      b.Add(InMobiAdNet.factory);
      b.Add(InneractiveAdNet.factory);
      b.Add(MoPubAdNet.factory);
      b.Add(SmaatoAdNet.factory);
      b.Add(SmaatoVideoAdNet.factory);
      b.Add(SupersonicAdNet.factory);
      b.Add(KidozAdNet.factory);
      b.Add(AppNextAdNet.factory);
      b.Add(OGuryAdNet.factory);
      b.Add(InLocoMediaAdNet.factory);
      b.Add(SuperAwesomeAdNet.factory);
      b.Add(SuperAwesomeVideoAdNet.factory);
      b.Add(MobFoxAdNet.factory);
      b.Add(MediaBrixAdNet.factory);
      b.Add(AirPushAdNet.factory);
      // LoopMe is registered eight times; each factory is bound to its own AdNetwork value and a
      // selector that picks the matching numbered slot of the loopMe config.
      b.Add(LoopMeAdNet.factory(AdNetwork.LoopMe, a => a.loopMe._1));
      b.Add(LoopMeAdNet.factory(AdNetwork.LoopMe2, a => a.loopMe._2));
      b.Add(LoopMeAdNet.factory(AdNetwork.LoopMe3, a => a.loopMe._3));
      b.Add(LoopMeAdNet.factory(AdNetwork.LoopMe4, a => a.loopMe._4));
      b.Add(LoopMeAdNet.factory(AdNetwork.LoopMe5, a => a.loopMe._5));
      b.Add(LoopMeAdNet.factory(AdNetwork.LoopMe6, a => a.loopMe._6));
      b.Add(LoopMeAdNet.factory(AdNetwork.LoopMe7, a => a.loopMe._7));
      b.Add(LoopMeAdNet.factory(AdNetwork.LoopMe8, a => a.loopMe._8));
      b.Add(AerservAdNet.factory);
      return b.ToImmutable();
    });
    // ^^ WARNING! APPENDING ONLY PLEASE!!! ^^ //

    static AdNetworkProvider() => PlayerPrefs.DeleteKey("AdNetworkProvider_devForceInitAdNetworks");

    public AdNetwork network { get; }
    /// <summary>
    /// Each ad kind is None when disabled or unsupported; Some holds a lazy value whose evaluation
    /// runs the network's shared initializer first.
    /// </summary>
    public Option<LazyVal<BannerFns>> bannerFns { get; }
    public Option<LazyVal<InterstitialFns>> interstitialFns { get; }
    public Option<LazyVal<RewardedFns>> rewardedFns { get; }
    public Option<LazyVal<LorvarelOfferwall>> offerwall { get; }
    public AdNetworkSignals signals { get; }

    /// <summary>
    /// Stores the values exactly as Factory.create built them; no checks are made here.
    /// </summary>
    public AdNetworkProvider(
      AdNetwork network, Option<LazyVal<BannerFns>> bannerFns,
      Option<LazyVal<InterstitialFns>> interstitialFns, Option<LazyVal<RewardedFns>> rewardedFns,
      Option<LazyVal<LorvarelOfferwall>> offerwall,
      AdNetworkSignals signals
    ) {
      this.network = network;
      this.bannerFns = bannerFns;
      this.interstitialFns = interstitialFns;
      this.rewardedFns = rewardedFns;
      this.offerwall = offerwall;
      this.signals = signals;
    }

    /// <summary>
    /// Multi-line layout used by the debug-level setup log.
    /// </summary>
    public override string ToString() =>
      $"{nameof(AdNetworkProvider)}[\n" +
      $"  {nameof(network)}: {network}, \n" +
      $"  {nameof(bannerFns)}: {bannerFns}, \n" +
      $"  {nameof(interstitialFns)}: {interstitialFns}, \n" +
      $"  {nameof(rewardedFns)}: {rewardedFns}, \n" +
      $"  {nameof(offerwall)}: {offerwall}, \n" +
      $"  {nameof(signals)}: {signals}\n" +
      $"]";

    /// <summary>
    /// create gives none when the network is unsupported on this platform, nothing is enabled, or
    /// setup threw; supports tells whether the factory has a setup function for an ad type.
    /// </summary>
    public interface IFactory {
      AdNetwork adNetwork { get; }
      Option<IAdNetworkProvider> create(
        FactoryInitDependencies deps, Option<ITiming> timing
      );

      bool supports(AdType type);
    }

    /// <summary>
    /// Which ad kinds survived the config and support checks; passed to the initializer so it knows
    /// what it is being set up for.
    /// </summary>
    public struct FactoryInitEnabledModes {
      public readonly bool banners, interstitials, rewarded, offerwall;

      public FactoryInitEnabledModes(bool banners, bool interstitials, bool rewarded, bool offerwall) {
        this.banners = banners;
        this.interstitials = interstitials;
        this.rewarded = rewarded;
        this.offerwall = offerwall;
      }
    }

    /// <summary>
    /// What the initializer receives: dependencies plus the enabled kinds, with cfg and analytics
    /// exposed as shortcuts.
    /// </summary>
    public struct FactoryInitData {
      public readonly FactoryInitDependencies deps;
      public readonly FactoryInitEnabledModes enabled;

      public LORVARELConfig cfg => deps.cfg;
      public LORVARELAnalytics analytics => deps.analytics;

      public FactoryInitData(FactoryInitDependencies deps, FactoryInitEnabledModes enabled) {
        this.deps = deps;
        this.enabled = enabled;
      }
    }

    public struct FactoryInitDependencies {
      public readonly LORVARELConfig cfg;
      public readonly LORVARELAnalytics analytics;
      public readonly AdTargetingData targetingData;

      public FactoryInitDependencies(
        LORVARELConfig cfg, LORVARELAnalytics analytics, AdTargetingData targetingData
      ) {
        this.targetingData = targetingData;
        this.cfg = cfg;
        this.analytics = analytics;
      }
    }

    /// <summary>
    /// Data is whatever the network's initializer produces; it is handed to each setup function to
    /// build that kind's functions.
    /// </summary>
    public class Factory<Data> : IFactory {
      public AdNetwork adNetwork { get; }
      public readonly System.Collections.Generic.IEnumerable<RuntimePlatform> supportedPlatforms;

      /// <summary>
      /// Run through a lazy value in create; its data feeds the setup functions and its signals
      /// become the provider's signals.
      /// </summary>
      public readonly Func<FactoryInitData, InitializerResult> initializer;

      /// <summary>
      /// Null constructor arguments become None via opt(), and None is what supports and create
      /// treat as "this kind is not supported".
      /// </summary>
      public readonly Option<CreateBannerFns> setupBanners;
      public readonly Option<Func<Data, InterstitialFns>> setupInterstitials;
      public readonly Option<Func<Data, RewardedFns>> setupRewarded;
      public readonly Option<Func<Data, AdFetchReport, LorvarelOfferwall>> setupOfferwall;

      public struct InitializerResult {
        public readonly Data data;
        public readonly AdNetworkSignals signals;

        public InitializerResult(Data data, AdNetworkSignals signals) {
          this.data = data;
          this.signals = signals;
        }

        public override string ToString() => $"{nameof(InitializerResult)}[{nameof(data)}: {data}, {signals}]";
      }

      /// <summary>
      /// Any AdType outside the four handled cases throws instead of returning false.
      /// </summary>
      public bool supports(AdType type) {
        switch (type) {
          case AdType.Banner: return setupBanners.isSome;
          case AdType.Interstitial: return setupInterstitials.isSome;
          case AdType.Rewarded: return setupRewarded.isSome;
          case AdType.Offerwall: return setupOfferwall.isSome;
          default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
      }

      public Factory(
        AdNetwork adNetwork,
        System.Collections.Generic.IEnumerable<RuntimePlatform> supportedPlatforms,
        Func<FactoryInitData, InitializerResult> initializer,
        CreateBannerFns setupBanners = null,
        Func<Data, InterstitialFns> setupInterstitials = null,
        Func<Data, RewardedFns> setupRewarded = null,
        Func<Data, AdFetchReport, LorvarelOfferwall> setupOfferwall = null
      ) {
        this.adNetwork = adNetwork;
        this.supportedPlatforms = supportedPlatforms;
        this.initializer = initializer;
        this.setupBanners = setupBanners.opt();
        this.setupInterstitials = setupInterstitials.opt();
        this.setupRewarded = setupRewarded.opt();
        this.setupOfferwall = setupOfferwall.opt();
      }

      public Option<IAdNetworkProvider> create(
        FactoryInitDependencies deps, Option<ITiming> timing
      ) {
        // Checked before any timing scope is opened, so this early return leaves no scope
        // unbalanced.
        if (!supportedPlatforms.Contains(Application.platform)) {
          Log.info(
            $"Ad network provider {adNetwork} is not supported on platform {Application.platform}."
          );
          return F.none<IAdNetworkProvider>();
        }

        // Iterating the optional timing runs the scope call only when a timer was supplied; every
        // open below is matched by a close.
        foreach (var t in timing) t.openScope("checking shouldSetup");

        var cfg = deps.cfg;
        var forceInitCfg = cfg.forceInitAdNetworks.networks.Contains(adNetwork);
        var forceInitDev = devForceInitAdNetworks.value.Contains(adNetwork);
        // Either source forces initialization, but only the dev pref also switches ad kinds on
        // below.
        var forceInit = forceInitCfg || forceInitDev;

        // The config's banner type is used when present; otherwise a dev-forced network that can
        // show banners gets Bottom, else None.
        var bannerType =
          cfg.adNetBannerType(adNetwork)
          || (
            forceInitDev
              ? setupBanners.map(_ => Configuration.BannerCfg.Type.Bottom)
              : Option<Configuration.BannerCfg.Type>.None
          );
        // A banner type set for a network without banner setup is reset to None and logged, at
        // WARN when subVersionIsLatest and DEBUG otherwise.
        checkIfSubsystemIsSupported(
          "banners", ref bannerType, x => x.isSome,
          F.none<Configuration.BannerCfg.Type>(), setupBanners, deps.cfg.subVersionIsLatest
        );

        // Example: with an interstitial setup and dev forcing this is true even if config disables
        // it; if config enables it but setupInterstitials is None, the check below resets it to
        // false.
        var interstitialsEnabled =
          (setupInterstitials.isSome && forceInitDev) || cfg.adNetInterstitialsEnabled(adNetwork);
        checkIfSubsystemIsSupported(
          "interstitials", ref interstitialsEnabled, setupInterstitials, deps.cfg.subVersionIsLatest
        );

        var incentivizedEnabled =
          (setupRewarded.isSome && forceInitDev) || cfg.adNetIncentivizedEnabled(adNetwork);
        checkIfSubsystemIsSupported(
          "incentivized", ref incentivizedEnabled, setupRewarded, deps.cfg.subVersionIsLatest
        );

        var offerwallEnabled =
          (setupOfferwall.isSome && forceInitDev) || cfg.adNetOfferwallEnabled(adNetwork);
        checkIfSubsystemIsSupported(
          "offerwall", ref offerwallEnabled, setupOfferwall, deps.cfg.subVersionIsLatest
        );

        // Built after all support checks, so the initializer only sees kinds that can actually be
        // set up.
        var initData = new FactoryInitData(
          deps: deps,
          enabled: new FactoryInitEnabledModes(
            banners: bannerType.isSome, interstitials: interstitialsEnabled,
            rewarded: incentivizedEnabled, offerwall: offerwallEnabled
          )
        );

        // forceInit alone is enough: a force-listed network with every kind disabled still gets a
        // provider whose function sets are all None, and its initializer is run below.
        var shouldSetup = forceInit || bannerType.isSome
          || interstitialsEnabled || incentivizedEnabled
          || offerwallEnabled;

        // Closed before the early return so the scope stays balanced on both paths.
        foreach (var t in timing) t.closeScope();

        if (!shouldSetup) {
          if (Log.isDebug) Log.rdebug(
            $"{adNetwork} not setting up: " +
            $"{nameof(forceInitCfg)}={forceInitCfg} " +
            $"{nameof(forceInitDev)}={forceInitDev} " +
            $"{nameof(bannerType)}={bannerType} " +
            $"{nameof(interstitialsEnabled)}={interstitialsEnabled} " +
            $"{nameof(incentivizedEnabled)}={incentivizedEnabled} " +
            $"{nameof(offerwallEnabled)}={offerwallEnabled}"
          );
          return F.none<IAdNetworkProvider>();
        }

        try {
          foreach (var t in timing) t.openScope("creating lazy");
          // One lazy initializer shared by every ad kind; lazyData projects out the Data that the
          // setup functions take.
          var lazyInit = F.lazy(() => initializer(initData));
          var lazyData = lazyInit.map(a => a.data);
          foreach (var t in timing) t.closeScope();

          if (forceInit) {
            foreach (var t in timing) t.openScope("force init");
            // Forced networks evaluate the initializer now and discard the result; the others wait
            // until some ad kind's lazy value is read.
            lazyInit.@get.forSideEffects();
            foreach (var t in timing) t.closeScope();
          }

          foreach (var t in timing) t.openScope("bannerFns");
          // Some only when both a banner type and a banner setup exist; the chosen type is passed
          // into the setup.
          var bannerFns = bannerType.flatMap(type =>
            setupBanners.map(setup => lazyData.map(data => setup(data, type)))
          );
          foreach (var t in timing) t.closeScope();

          foreach (var t in timing) t.openScope("interstitialFns");
          // The enabled flag is checked first; since unsupported kinds were already reset, Some
          // here means both enabled and supported.
          var interstitialFns = !interstitialsEnabled ? Option<LazyVal<InterstitialFns>>.None :
            setupInterstitials.map(f => lazyData.map(f));
          foreach (var t in timing) t.closeScope();

          foreach (var t in timing) t.openScope("incentivizedFns");
          var rewardedFns = !incentivizedEnabled ? Option<LazyVal<RewardedFns>>.None :
            setupRewarded.map(f => lazyData.map(f));
          foreach (var t in timing) t.closeScope();

          foreach (var t in timing) t.openScope("offerwallFns");
          // The offerwall setup also receives a fresh fetch report for the Offerwall ad type,
          // built from the same analytics.
          var offerwallFns = !offerwallEnabled ? Option<LazyVal<LorvarelOfferwall>>.None :
            setupOfferwall.map(f => lazyData.map(data => f(data, AdFetchReport_.create(deps.analytics, AdType.Offerwall))));
          foreach (var t in timing) t.closeScope();

          foreach (var t in timing) t.openScope("signals & provider");
          // Signals are derived from the lazy value without forcing it here.
          var signals = extractSignals(lazyInit);
          IAdNetworkProvider provider = new AdNetworkProvider(
            adNetwork, bannerFns, interstitialFns, rewardedFns, offerwallFns, signals
          );
          foreach (var t in timing) t.closeScope();

          foreach (var t in timing) t.openScope("dconsole");
          // The handler is added once per created provider and runs on each console show,
          // registering one entry that reports whether the initializer has run and one that forces
          // it.
          DConsole.instance.onShow += dc => {
            var reg = dc.registrarFor("AdNet Factory");
            reg.register($"{adNetwork} initialized?", () => lazyInit.initialized);
            reg.register($"{adNetwork} init", () => lazyInit.@get);
          };
          foreach (var t in timing) t.closeScope();

          // Debug level logs the full multi-line provider; info level logs only the network name.
          if (Log.isDebug) Log.rdebug($"Ad network setup complete: {provider}");
          else if (Log.isInfo) Log.info($"Ad network setup complete: {provider.network.s(AdNetwork_.str)}");

          foreach (var t in timing) t.openScope("analytics");
          // A success event is reported only after the provider is fully built; the catch block
          // reports the failure event.
          deps.analytics.report(new AE_LORVARELAds_AdNetworkInit(adNetwork, status: true));
          foreach (var t in timing) t.closeScope();

          return provider.some();
        } catch (Exception ex) {
          // Closes the scope the throwing step opened.
          foreach (var t in timing) t.closeScope();
          // Any exception from the lazy setup or forced init ends here, so the caller gets none
          // instead of an exception.
          Log.error($"Error while creating {adNetwork}, skipping", ex);
          deps.analytics.report(new AE_LORVARELAds_AdNetworkInit(adNetwork, status: false));
          return F.none<IAdNetworkProvider>();
        }
      }

      /// <summary>
      /// Turns the lazy initializer into a reactive Option of its signals; while that holds no
      /// value both signals read a constant false, and once the initializer's result is present
      /// they follow the result's own signals.
      /// </summary>
      static AdNetworkSignals extractSignals(LazyVal<InitializerResult> lazyInit) {
        var signalsRx = lazyInit.asFuture().map(a => a.signals).toRxVal();

        var neverTellSignals = RxVal.cached(false);

        var gameSound = extractSignal(signalsRx, neverTellSignals, s => s.disableGameSound);
        return new AdNetworkSignals(
          disableUiInput: extractSignal(signalsRx, neverTellSignals, s => s.disableUiInput),
          disableGameSound: gameSound
        );
      }

      /// <summary>
      /// flatMap switches to the extractor's reactive value when signals are present and to onNone
      /// when absent.
      /// </summary>
      static IRxVal<A> extractSignal<A>(
        IRxVal<Option<AdNetworkSignals>> signalsRx, IRxVal<A> onNone,
        Func<AdNetworkSignals, IRxVal<A>> extractor
      ) => signalsRx.flatMap(a => a.fold(onNone, extractor));

      /// <summary>
      /// Shared support check: when the value counts as enabled but this factory has no setup
      /// function for it, logs the mismatch and overwrites the caller's value through ref with
      /// disabledValue.
      /// </summary>
      void checkIfSubsystemIsSupported<Value, SetupFns>(
        string subsystemName, ref Value value, Func<Value, bool> checkIfEnabled,
        Value disabledValue, Option<SetupFns> setupFns, bool subVersionIsLatest
      ) {
        if (checkIfEnabled(value) && setupFns.isNone) {
          var level = subVersionIsLatest ? Log.Level.WARN : Log.Level.DEBUG;
          if (Log.willLog(level))
            Log.log(level,
              $"[{adNetwork}] {subsystemName} system is enabled " +
              $"({nameof(value)}={value}, {nameof(subVersionIsLatest)}={subVersionIsLatest}), " +
              $"however the ad network does not support them!"
            );
          value = disabledValue;
        }
      }

      /// <summary>
      /// Boolean case: the flag itself is the enabled test and false is the disabled value.
      /// </summary>
      void checkIfSubsystemIsSupported<A>(
        string subsystemName, ref bool isEnabled, Option<A> setupFns, bool subVersionIsLatest
      ) => checkIfSubsystemIsSupported(
        subsystemName, ref isEnabled, a => a, default(bool), setupFns, subVersionIsLatest
      );

      /// <summary>
      /// Banner setup also gets the configured banner position type, which the other kinds do not
      /// need.
      /// </summary>
      public delegate BannerFns CreateBannerFns(Data data, Configuration.BannerCfg.Type type);
    }
  }
}
