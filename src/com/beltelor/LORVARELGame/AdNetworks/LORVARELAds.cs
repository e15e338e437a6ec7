using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Utilities;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.FallbackAds;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// The game's ads: a provider for each network the config sets up (AdNetworkProvider.factories),
  /// a waterfall per ad type in the config's order, and the shows through them. With no network set
  /// up it has suicided: there are no ads to take away.
  /// </summary>
  public class LORVARELAds {
    public readonly ImmutableList<IAdNetworkProvider> providers;
    /// <summary>
    /// Every provider's signals as one: mute the game, block its input.
    /// </summary>
    public readonly AdNetworkSignals signals;
    public readonly Option<AdWaterfallController<BannerShowHideFns>> banners;
    public readonly Option<AdWaterfallController<ShowInterstitialFn>> interstitials;
    public readonly Option<AdWaterfallController<ShowRewardedFn>> rewarded;

    public bool suicided => providers.IsEmpty;

    /// <param name="handleSignals">
    /// Gets the folded signals once; the game hands them to LORVARELGame.disableGameSound and
    /// disableUIInput (the one place ads join the game core).
    /// </param>
    /// <param name="fallback">The game's own interstitials, shown when no network has one.</param>
    public LORVARELAds(
      LORVARELConfig cfg, LORVARELAnalytics analytics, AdTargetingData targetingData, ILog log,
      Act<AdNetworkSignals> handleSignals, Option<FallbackAdsCfg> fallback = default, Option<ITiming> timing = default
    ) {
      var deps = new AdNetworkProvider.FactoryInitDependencies(cfg, analytics, targetingData);
      providers = AdNetworkProvider.factories.SelectMany(f => f.create(deps, timing).asEnum()).ToImmutableList();
      signals = providers.Select(p => p.signals).ToList().fold();
      handleSignals?.Invoke(signals);

      Option<AdWaterfallController<A>> waterfall<A>(
        AdType type, ImmutableArray<AdNetwork> order, Fn<IAdNetworkProvider, Option<AdWaterfallInit<A>>> init,
        Fn<Option<A>> fallbackAd = null
      ) {
        var inits = order.SelectMany(n => providers.Where(p => p.network == n)).SelectMany(p => init(p).asEnum()).ToList();
        return inits.Count == 0 && fallbackAd == null ? Option<AdWaterfallController<A>>.None : F.some(
          new AdWaterfallController<A>(inits, cfg.waterfallConfig, AdFetchReport_.create(analytics, type), log, fallbackAd)
        );
      }

      banners = waterfall(AdType.Banner, cfg.bannerWaterfall, p => p.bannerFns.map(f => f.get.init));
      interstitials = waterfall(
        AdType.Interstitial, cfg.interstitialWaterfall, p => p.interstitialFns.map(f => f.get.init),
        fallback.map<Fn<Option<ShowInterstitialFn>>>(fb => () => fb.interstitialFn()).getOrElse((Fn<Option<ShowInterstitialFn>>) null)
      );
      rewarded = waterfall(AdType.Rewarded, cfg.incentivizedWaterfall, p => p.rewardedFns.map(f => f.get.init));
    }

    /// <summary>
    /// No network: for ads that show their own way.
    /// </summary>
    protected LORVARELAds() {
      providers = ImmutableList<IAdNetworkProvider>.Empty;
      signals = AdNetworkSignals.empty;
    }

    /// <summary>
    /// Shows the next interstitial the waterfall has, a fallback one if none; false when there is none.
    /// </summary>
    public virtual bool showInterstitial(ReportAdEvents report) {
      foreach (var ad in interstitials.flatMap(w => w.retrieveAd())) {
        ad.value(report);
        ad.consumed();
        return true;
      }
      return false;
    }
  }
}
