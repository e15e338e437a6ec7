using System;
using System.Collections;
using System.Collections.Immutable;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Utilities;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.FallbackAds;
using LORVARELGame = com.beltelor.LORVARELGame.LORVARELGame;
using UnityEngine;
using Kind = com.beltelor.LORVARELGame.Analytics.AE_Loader_Config.Kind;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>
  /// The loader's config stages. startFetchConfigs starts fetching the configs the loader waits
  /// for (game-common, game) and, in the background, the LORVAREL and x-promo configs; every
  /// config fetched is cached. parseConfigs then reads each waited-for config from the net, else
  /// from the cache, else takes its default.
  /// </summary>
  public static class LORVARELGameLoader {
    /// <summary>
    /// Used as the fetch timeout of the background LORVAREL and x-promo configs when the caller
    /// passes it.
    /// </summary>
    public static readonly Duration DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING = Duration.fromSeconds(10);
    /// <summary>
    /// Used as the fetch timeout of every immediate config.
    /// </summary>
    public static readonly Duration DEFAULT_WAIT_FOR_CONFIGS_NOT_CACHED = Duration.fromSeconds(5);
    public static readonly Duration DEFAULT_WAIT_FOR_CONFIGS_CACHED = Duration.fromSeconds(2);
    public static readonly CfgVer XPROMO_CFG_VER = new CfgVer("xpromo-1");

    static readonly LORVARELConfigsWithURLAndCfgVerCacheOps cache = LORVARELConfigsWithURLAndCfgVerCacheOps.instance;

    /// <summary>
    /// One config being fetched, and its copy cached from an earlier run.
    /// </summary>
    public class Fetch {
      public readonly string name;
      public readonly Option<ConfigJsonWithURLAndCfgVer> cached;
      public readonly Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithURLAndCfgVer>> fetched;

      public Fetch(
        string name, CfgVer cfgVer, Option<LORVARELConfigFetcherUrls> urls, Duration timeout,
        Option<GeocodeResult> deviceGeocoding, Age age, LORVARELAnalytics analytics, ILog log
      ) {
        this.name = name;
        // No sub-version goes into the name, so each config version has one cache file and every
        // successful fetch overwrites it.
        var fileName = cache.cacheFileNameFor(cfgVer, Option<CfgSubVer>.None);
        // Read before the fetch starts, so cached is always the earlier run's copy, even after
        // this run writes a new one.
        cached = cache.read(fileName);
        analytics.report(new AE_Loader_Config(Kind.FetchStart, name));
        // With no URLs, the fetch fails at once with no errors, so only the cache can supply the
        // config, and FetchFailed is reported.
        fetched = urls.fold(
          () => Future.successful(Either<LORVARELConfigFetcher.Failure, ConfigJsonWithURLAndCfgVer>.Left(
            new LORVARELConfigFetcher.Failure(ImmutableArray<Tpl<ConfigFetchError, ConfigFetcher.Urls>>.Empty))),
          u => LORVARELConfigFetcher.instance.fetch(cfgVer, deviceGeocoding, timeout, u, age, log)
        );
        fetched.onComplete(e => {
          // Only a successful fetch is written, so a failed one leaves the old cache in place.
          foreach (var cfg in e.rightValue) cache.write(fileName, cfg);
          if (e.isLeft) analytics.report(new AE_Loader_Config(Kind.FetchFailed, name));
        });
      }

      /// <summary>
      /// What is there now: fetched, else cached.
      /// </summary>
      public Option<ConfigJsonWithURLAndCfgVer> source =>
        fetched.value.flatMap(e => e.rightValue) || cached;
    }

    public static StartFetchConfigsStage startFetchConfigs(
      Duration waitForBackgroundFetchForCaching, Option<GeocodeResult> deviceGeocoding, Age age,
      ImmediateConfigsData<ImmediateConfigData> immediateConfigsData,
      LORVARELConfigFetcherUrls lorvarelGameUrls, Option<LORVARELConfigFetcherUrls> xpromoUrls,
      LORVARELAnalytics analytics, ILog log
    ) {
      Fetch immediate(ImmediateConfigData d) => new Fetch(
        d.name, d.cfgVer, d.urls.some(), DEFAULT_WAIT_FOR_CONFIGS_NOT_CACHED, deviceGeocoding, age, analytics, log
      );
      return new StartFetchConfigsStage(
        immediateConfigsData.gameCommon.map(immediate), immediateConfigsData.game.map(immediate),
        new Fetch("lorvarel-game", LORVARELConfig.cfgVer, lorvarelGameUrls.some(),
          waitForBackgroundFetchForCaching, deviceGeocoding, age, analytics, log),
        new Fetch("xpromo", XPROMO_CFG_VER, xpromoUrls,
          waitForBackgroundFetchForCaching, deviceGeocoding, age, analytics, log),
        deviceGeocoding, analytics
      );
    }

    public class StartFetchConfigsStage {
      public readonly Option<Fetch> gameCommon, game;
      public readonly Fetch lorvarelGame, xpromo;
      readonly Option<GeocodeResult> deviceGeocoding;
      readonly LORVARELAnalytics analytics;

      public StartFetchConfigsStage(
        Option<Fetch> gameCommon, Option<Fetch> game, Fetch lorvarelGame, Fetch xpromo,
        Option<GeocodeResult> deviceGeocoding, LORVARELAnalytics analytics
      ) {
        this.gameCommon = gameCommon;
        this.game = game;
        this.lorvarelGame = lorvarelGame;
        this.xpromo = xpromo;
        this.deviceGeocoding = deviceGeocoding;
        this.analytics = analytics;
      }

      /// <summary>
      /// A config that isn't fetched counts as done and cached, so it neither holds up the wait nor
      /// lengthens it.
      /// </summary>
      bool done(Option<Fetch> f) => f.fold(true, a => a.fetched.value.isSome);
      bool hasCached(Option<Fetch> f) => f.fold(true, a => a.cached.isSome);

      /// <summary>
      /// Waits until the immediate configs are fetched, but no longer than configFetchMaxTime
      /// (shorter when every one of them is cached) from startTime on the real-time clock.
      /// </summary>
      public IEnumerator waitForImmediateCfgEnumerator(
        Duration startTime, Fn<bool, Duration> configFetchMaxTime, LORVARELAnalytics analytics, ILog log
      ) {
        // The limit is chosen once at the start; a fetch finishing later doesn't change it.
        var maxTime = configFetchMaxTime(hasCached(gameCommon) && hasCached(game));
        while (!(done(gameCommon) && done(game))) {
          // Both values are seconds of real time since startup. For example, a start at 3 s with a
          // 2 s limit gives up at 5 s. The fetches aren't stopped.
          if (Time.realtimeSinceStartup - startTime.seconds >= maxTime.seconds) {
            if (log.isWarn()) log.warn($"Not all configs came in {maxTime}, going on without them.");
            yield break;
          }
          // Checks once per frame.
          yield return null;
        }
      }

      public IParseConfigsStageResult<GC, G> parseConfigs<GC, G>(
        string noAdsSku, Config.Parser<GC> gameCommon, GC gameCommonDefault,
        Config.Parser<G> game, G gameDefault, string bundleIdentifier,
        LORVARELAnalytics analytics, ILog log, Option<FallbackAdsCfg> interstitialCfgOpt, ITiming timing
      ) {
        A parse<A>(Option<Fetch> fetchOpt, Config.Parser<A> parser, A defaultValue) {
          foreach (var f in fetchOpt) {
            // Only what has arrived by now; a fetch that completes later isn't used for the
            // immediate configs.
            var fromNet = f.fetched.value.flatMap(e => e.rightValue);
            // The net copy comes first, then the cache. A net copy that fails to parse falls
            // through to the cache, and each failure reports InitFail.
            foreach (var (cfg, kind) in new[] { (fromNet, Kind.InitFromNet), (f.cached, Kind.InitFromCache) })
            foreach (var json in cfg) {
              var parsed = LORVARELConfigCreator.apply(json.cfgJson, parser, timing);
              foreach (var a in parsed.rightValue) {
                analytics.report(new AE_Loader_Config(kind, f.name));
                return a;
              }
              analytics.report(new AE_Loader_Config(Kind.InitFail, f.name));
              if (log.isError()) log.error($"Can't parse config '{f.name}': {parsed.leftValue.get}");
            }
            // Reported only when the config is fetched; an absent fetch returns the default
            // silently.
            analytics.report(new AE_Loader_Config(Kind.InitFromDefaults, f.name));
          }
          return defaultValue;
        }

        IDelayedInitSubsystem<A> subsystem<A>(string name, Fetch fetch, Config.Parser<A> parser) =>
          new DelayedInitSubsystem<A>(name, analytics, done => fetch.fetched.onComplete(_ =>
            fetch.source.voidFold(
              () => done(AE_Subsystem.Kind.NoSource, default),
              json => {
                var parsed = LORVARELConfigCreator.apply(json.cfgJson, parser, timing);
                foreach (var err in parsed.leftValue)
                  if (log.isError()) log.error($"Can't parse config '{name}': {err}");
                // On a parse error, default(A) is passed with Error; for a class type that is
                // null.
                done(parsed.isLeft ? AE_Subsystem.Kind.Error : AE_Subsystem.Kind.Success, parsed.rightValue.getOrElse(default(A)));
              }
            )
          ));

        return new ParseConfigsStageResult<GC, G>(
          new ImmediateConfigs<GC, G>(parse(this.gameCommon, gameCommon, gameCommonDefault), parse(this.game, game, gameDefault)),
          subsystem("LORVARELConfig", lorvarelGame, LORVARELConfig.parser),
          subsystem("TLPXPromo", xpromo, TLPXPromoConfig.parser),
          deviceGeocoding, analytics, interstitialCfgOpt
        );
      }
    }

    public interface IParseConfigsStageResult<GC, G> {
      ImmediateConfigs<GC, G> immediateConfigs { get; }
      IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; }
      IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem { get; }
      Option<GeocodeResult> deviceGeocoding { get; }
      /// <summary>
      /// The game's ads, made from the LORVAREL config once it is up (editorAds in its place when
      /// given); their signals mute the game and block its input while an ad covers it.
      /// </summary>
      IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame game, Option<ITiming> timing, Option<LORVARELAds> editorAds,
        AdTargetingData targetingData, ILog log, LORVARELAnalytics analytics
      );
    }

    class ParseConfigsStageResult<GC, G> : IParseConfigsStageResult<GC, G> {
      public ImmediateConfigs<GC, G> immediateConfigs { get; }
      public IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; }
      public IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem { get; }
      public Option<GeocodeResult> deviceGeocoding { get; }
      readonly LORVARELAnalytics analytics;
      readonly Option<FallbackAdsCfg> interstitialCfgOpt;

      public ParseConfigsStageResult(
        ImmediateConfigs<GC, G> immediateConfigs, IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem,
        IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem, Option<GeocodeResult> deviceGeocoding,
        LORVARELAnalytics analytics, Option<FallbackAdsCfg> interstitialCfgOpt
      ) {
        this.immediateConfigs = immediateConfigs;
        this.lorvarelCfgSubsystem = lorvarelCfgSubsystem;
        this.lorvarelXPromoCfgSubsystem = lorvarelXPromoCfgSubsystem;
        this.deviceGeocoding = deviceGeocoding;
        this.analytics = analytics;
        this.interstitialCfgOpt = interstitialCfgOpt;
      }

      public IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame game, Option<ITiming> timing, Option<LORVARELAds> editorAds,
        AdTargetingData targetingData, ILog log, LORVARELAnalytics analytics
      ) => lorvarelCfgSubsystem.map("LORVARELAds", cfg => editorAds.fold(() => new LORVARELAds(
        cfg, analytics, targetingData, log, s => {
          LORVARELGame.disableGameSound(s.disableGameSound, log);
          // True blocks with BlockUI(false); false passes an empty option, which lifts the block.
          LORVARELGame.disableUIInput(s.disableUiInput.map(block => block ? new BlockUI(false).some() : Option<BlockUI>.None), log);
        }, interstitialCfgOpt, timing
      ), a => a).some());
    }
  }
}
