/*
 * Fetches the game's remote config by trying a list of base URLs and keeping the first attempt
 * that succeeds. fetch builds one query string from build info, the config version, the optional
 * device country, the player age and the analytics segment. fetchConfig turns each base URL into a
 * fetch address and a report address, applies a timeout and an optional server header check, and
 * maps each success through a caller-supplied function. If no attempt succeeds, the errors from
 * the attempts are gathered into a Failure, logged and returned. A no-op fetcher returns an
 * unfulfilled future instead.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Net;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Configuration {
  public class LORVARELConfigFetcherUrls {
    public readonly ImmutableArray<Url> urls;
    public readonly bool checkServerHeaders;

    public LORVARELConfigFetcherUrls(ImmutableArray<Url> urls, bool checkServerHeaders) {
      this.urls = urls;
      this.checkServerHeaders = checkServerHeaders;
    }
  }

  public static class ITLPConfigFetcherExts {
    /// <summary>
    /// Fixes the config version to LORVARELConfig.cfgVer, so callers supply only the remaining
    /// arguments.
    /// </summary>
    public static Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithURLAndCfgVer>> fetchLORVARELGameCfg(
      this ITLPConfigFetcher fetcher,
      Duration fetchTimeout, LORVARELConfigFetcherUrls urls,
      Option<GeocodeResult> deviceGeocoding, Age playerAge, ILog log
    ) => fetcher.fetch(
      LORVARELConfig.cfgVer, deviceGeocoding, fetchTimeout, urls, playerAge, log
    );
  }

  public class LORVARELConfigFetcherNoOp : ITLPConfigFetcher {
    public static readonly ITLPConfigFetcher instance = new LORVARELConfigFetcherNoOp();
    private LORVARELConfigFetcherNoOp() {}

    public Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithURLAndCfgVer>> fetch(
      CfgVer cfgVer, Option<GeocodeResult> deviceGeocoding, Duration fetchTimeout,
      LORVARELConfigFetcherUrls urls, Age playerAge, ILog log
    ) => Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithURLAndCfgVer>>.unfulfilled;
  }

  public class LORVARELConfigFetcher : ITLPConfigFetcher {
    public static readonly ITLPConfigFetcher instance = new LORVARELConfigFetcher();
    private LORVARELConfigFetcher() {}

    public Future<Either<Failure, ConfigJsonWithURLAndCfgVer>> fetch(
      CfgVer cfgVer, Option<GeocodeResult> deviceGeocoding, Duration fetchTimeout,
      LORVARELConfigFetcherUrls urls, Age playerAge, ILog log
    ) {
      var qs = new QueryString();
      qs.append("game", GeneratedBuildInfo.productShortName);
      qs.append("app-ver", LORVARELGame.appVersion);
      // gameVariantName is an Option, so the game-variant parameter is appended only when a
      // variant exists; device-country below works the same way.
      foreach (var gameVariantName in GeneratedBuildInfo.gameVariantName) {
        qs.append("game-variant", gameVariantName);
      }
      qs.append("cfg-ver", cfgVer.value);
      qs.append("build", Debug.isDebugBuild ? "debug" : "prod");
      foreach (var geocode in deviceGeocoding) {
        qs.append("device-country", geocode.countryCode);
      }
      qs.append("age", Str.s(playerAge));
      // The report address is read here, before "t" and "segment" are appended to the same
      // builder. It therefore leaves those two values out, and moving this line would change what
      // the logs show.
      var reportUrl = qs.queryString;
      // Because of the current tick count, the fetch query differs on every call.
      qs.append("t", Str.s(DateTime.Now.Ticks));
      qs.append("segment", Str.s(LORVARELGameAnalytics.segment.value));
      var fetchUrlQs = qs.queryString;

      return fetchConfig(
        fetchTimeout, urls.urls, urls.checkServerHeaders,
        url => new ConfigFetcher.Urls(
          new System.Uri($"{Str.s(url)}?{Str.s(fetchUrlQs)}"),
          new System.Uri($"{Str.s(url)}?{Str.s(reportUrl)}")
        ),
        (cfg, fetchUrls) => new ConfigJsonWithURLAndCfgVer(
          new ConfigJsonWithURL(cfg, fetchUrls), cfgVer
        ),
        log
      );
    }

    /// <summary>
    /// Holds one error for each failed URL, paired with the fetch and report addresses used for it.
    /// </summary>
    public struct Failure {
      public readonly ImmutableArray<Tpl<ConfigFetchError, ConfigFetcher.Urls>> errors;

      public Failure(ImmutableArray<Tpl<ConfigFetchError, ConfigFetcher.Urls>> errors) {
        this.errors = errors;
      }

      public override string ToString() =>
        $"{nameof(LORVARELConfigFetcher)}.{nameof(Failure)}({errors.asDebugString()})";
    }

    public static Future<Either<Failure, A>> fetchConfig<A>(
      Duration fetchTimeout, ImmutableArray<Url> urls, bool checkServerHeaders,
      Fn<Url, ConfigFetcher.Urls> fetchUrlMapper, Fn<string, ConfigFetcher.Urls, A> resultMapper,
      ILog log
    ) {
      // Starts one request for each base URL and completes with the first success. Otherwise it
      // gathers the failures into an ImmutableArray.
      return Future.firstOfSuccessfulCollect(
        urls.Select(url => {
          var fetchUrls = fetchUrlMapper(url);
          var cfgResponse = ConfigFetcher.content(
            ConfigFetcher.fetch(fetchUrls).withTimeout(fetchTimeout)
            .mapVal(fetchResponse =>
              checkServerHeaders
              ? fetchResponse.checkingServerHeader("X-Organization", "Tiny Lab Productions")
              : fetchResponse
            )._2
          );
          // A failure keeps its addresses, so that logErrors can name the report URL. A success
          // passes the raw config string and the addresses to resultMapper.
          return cfgResponse.map(cfgResultE => cfgResultE.map(
            err => F.t(err, fetchUrls),
            cfg => resultMapper(cfg, fetchUrls)
          ));
        }),
        results => results.ToImmutableArray()
      ).map(eitherE => eitherE.mapLeft(errs => {
        // Logging happens once, and only when every attempt has failed.
        var failure = new Failure(errs);
        logErrors(failure, log);
        return failure;
      }));
    }

    public static void logErrors(Failure failure, ILog log) {
      foreach (var error in failure.errors) {
        // Errors of type ConfigWWWError are logged as warnings and all others as errors. The
        // willLog check skips building the message when that level is off.
        var level = error._1 is ConfigWWWError ? Log.Level.WARN : Log.Level.ERROR;
        if (log.willLog(level))
          log.log(level, $"While fetching {error._2.reportUrl}: {error._1}");
      }
    }
  }
}
