using System;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// What the adapters share: their initializer's result, and format functions built from an SDK's
  /// load and show calls and the cache results its events give.
  /// </summary>
  public class AdNetworkProviderHelpers {
    protected static readonly Configuration.BannerCfg.Type[] bannerTypes = CalroRa.Utilities.EnumUtils.GetValues<Configuration.BannerCfg.Type>();

    /// <summary>
    /// Data without signals: the network never asks to mute or block the game.
    /// </summary>
    public static AdNetworkProvider.Factory<D>.InitializerResult createData<D>(D data) =>
      createData(data, AdNetworkSignals.empty);

    public static AdNetworkProvider.Factory<D>.InitializerResult createData<D>(D data, AdNetworkSignals signals) =>
      new AdNetworkProvider.Factory<D>.InitializerResult(data, signals);

    /// <summary>
    /// A cache result as the waterfall takes it, carrying the ad on success.
    /// </summary>
    static IAdStatus<A> status<A>(CacheResult result, A ad) {
      switch (result) {
        case CacheResult.Ad: return AdStatus<A>.GotAd.a(ad);
        case CacheResult.NoFill: return AdStatus<A>.Failure.noFillInstance;
        case CacheResult.Expired: return AdStatus<A>.AdExpired.instance;
        default: return AdStatus<A>.Failure.generalInstance;
      }
    }

    /// <summary>
    /// A fetch loads, unless the SDK says it already holds an ad: then that ad is the answer.
    /// </summary>
    static AdWaterfallInit<A> waterfallInit<A>(
      AdNetwork network, Action load, A ad, CalroRa.Reactive.IObservable<CacheResult> results, Fn<bool> isLoaded
    ) {
      var statuses = new Subject<IAdStatus<A>>();
      results.subscribe(r => statuses.push(status(r, ad)));
      return AdWaterfallInit.a(network, () => {
        if (isLoaded != null && isLoaded()) statuses.push(AdStatus<A>.GotAd.a(ad));
        else load();
      }, statuses);
    }

    public static InterstitialFns interstitialFns(
      AdNetwork network, Action loadInterstitial, ShowInterstitialFn showInterstitial,
      CalroRa.Reactive.IObservable<CacheResult> onAvailabilityChange, Fn<bool> getIsLoaded = null
    ) => new InterstitialFns(waterfallInit(network, loadInterstitial, showInterstitial, onAvailabilityChange, getIsLoaded));

    public static RewardedFns rewardedFns(
      AdNetwork network, Action load, Fn<Future<bool>> show,
      CalroRa.Reactive.IObservable<CacheResult> onAvailabilityChange, Fn<bool> getIsLoaded = null
    ) => new RewardedFns(waterfallInit(network, load, new ShowRewardedFn(() => show()), onAvailabilityChange, getIsLoaded));

    public static BannerFns bannerFns(
      AdNetwork network, Action load, Fn<bool> hasAd, Action showFn, Action hideFn,
      CalroRa.Reactive.IObservable<CacheResult> cacheResult
    ) => new BannerFns(waterfallInit(network, load, new BannerShowHideFns(showFn, hideFn), cacheResult, hasAd));

    public static BannerFns bannerFnsWithoutCheck(
      AdNetwork network, Action load, Action show, Action hide, CalroRa.Reactive.IObservable<CacheResult> onAvailabilityChange
    ) => bannerFns(network, load, null, show, hide, onAvailabilityChange);

    /// <summary>
    /// For a banner that gives no load events: it counts as there once asked to load.
    /// </summary>
    public static BannerFns bannerFnsWithoutCaching(AdNetwork network, StandardBanner banner) {
      var loaded = new Subject<CacheResult>();
      return bannerFns(network, () => { banner.load(); loaded.push(CacheResult.Ad); }, null,
        () => banner.setVisibility(true), () => banner.setVisibility(false), loaded);
    }

    public static BannerFns standardBannerFns(AdNetwork network, StandardBanner banner, CalroRa.Reactive.IObservable<CacheResult> cacheResult) =>
      bannerFns(network, banner.load, null, () => banner.setVisibility(true), () => banner.setVisibility(false), cacheResult);

    public static InterstitialFns standardInterstitialFns(
      AdNetwork network, IStandardInterstitial interstitial, CalroRa.Reactive.IObservable<CacheResult> cacheResult,
      SingleSubscriberAdEventListeners eventListeners = null
    ) => interstitialFns(network, interstitial.load, report => {
      eventListeners?.subscribe(report);
      interstitial.show();
    }, cacheResult, () => interstitial.ready);

    /// <summary>
    /// The show completes when the SDK says the video was watched.
    /// </summary>
    public static RewardedFns standardRewardedFns(
      AdNetwork network, IStandardRewarded rewarded, CalroRa.Reactive.IObservable<CacheResult> cacheResult
    ) => rewardedFns(network, rewarded.load, () => Future<bool>.async((p, f) => {
      Action<bool> watched = b => p.tryComplete(b);
      rewarded.adWatched += watched;
      f.onComplete(_ => rewarded.adWatched -= watched);
      rewarded.show();
    }), cacheResult, () => rewarded.ready);

    public static void registerBannerDConsole(DConsoleRegistrar reg, string name, Fn<StandardBanner> create) {
      var banner = Option<StandardBanner>.None;
      reg.register($"{name} create", () => banner = F.some(create()));
      reg.register($"{name} load", () => banner.map(b => { b.load(); return F.unit; }));
      reg.register($"{name} show", () => banner.map(b => { b.setVisibility(true); return F.unit; }));
      reg.register($"{name} hide", () => banner.map(b => { b.setVisibility(false); return F.unit; }));
    }

    public static void registerInterstitialDConsole(DConsoleRegistrar reg, string name, Fn<IStandardInterstitial> create) {
      var ad = Option<IStandardInterstitial>.None;
      reg.register($"{name} create", () => ad = F.some(create()));
      reg.register($"{name} load", () => ad.map(a => { a.load(); return F.unit; }));
      reg.register($"{name} ready?", () => ad.map(a => a.ready));
      reg.register($"{name} show", () => ad.map(a => { a.show(); return F.unit; }));
    }

    public static void log(AdNetwork network, string prefix, object message) {
      if (Log.isInfo) Log.info($"[{network}] {prefix}: {message}");
    }

    public static Action logger0(AdNetwork network, string prefix) => () => log(network, prefix, "");
    public static Action<A> logger<A>(AdNetwork network, string prefix) => a => log(network, prefix, a);
    public static Act<A> loggerAct<A>(AdNetwork network, string prefix) => a => log(network, prefix, a);
  }
}
