/*
 * Assembles the production pipeline: GA, Firebase, Flurry and Crunchy stages feed one fan-out, and
 * every report goes to that fan-out. When useKeepAlive holds a period, GA and Crunchy each get a
 * keep-alive wrapper. Firebase and Flurry never do.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Analytics {
  public class LORVARELAnalyticsStack : LORVARELAnalytics {
    readonly LORVARELAnalyticsFanOut fanOut;

    public LORVARELAnalyticsStack(
      LORVARELAnalyticsDependencies deps, ILog log, Option<Duration> useKeepAlive,
      ITimeContext timeContext = null
    ) {
      // Resolved once, so the GA and Crunchy keep-alive stages share the same time context.
      timeContext = TimeContext.orDefault(timeContext);
      var gaReporter = new LORVARELAnalyticsGAReporter(deps.gaClient);
      // The whitelist wraps the keep-alive stage, so dropped GA events never reach it and do not
      // restart its timer. Its own keep-alive event skips the whitelist.
      var gaWhitelist = new LORVARELAnalyticsWhitelist<IConvertableToGA, Unit>(
        useKeepAlive.fold<LORVARELAnalyticsPipelineStage<IConvertableToGA, Unit>>(
          () => gaReporter, keepAlive => new LORVARELAnalyticsKeepAlive<
            IConvertableToGA, AE_GASessionKeepAlive, Unit
          >(
            gaReporter, keepAlive, "ga", AE_GASessionKeepAlive.instance, log, timeContext
          )
        ),
        deps.settings.gaWhitelist, log
      );
      var firebaseReporter = new LORVARELAnalyticsFirebaseReporter(deps.firebaseAnalytics, log);
      var flurryReporter = new LORVARELAnalyticsFlurryReporter(deps.flurry);
      var crunchyStage = crunchy(deps.crunchy, useKeepAlive, log, timeContext);
      fanOut = new LORVARELAnalyticsFanOut(
          gaWhitelist,
          firebaseReporter,
          flurryReporter,
          crunchyStage
      );
    }

    /// <summary>
    /// Public so the development stack can build the same Crunchy chain. Without a period, the bare
    /// reporter is returned.
    /// </summary>
    public static LORVARELAnalyticsPipelineStage<ICrunchyEvent, LazyVal<Future<bool>>> crunchy(
      CrunchyParams crunchyParams, Option<Duration> useKeepAlive, ILog log, 
      ITimeContext timeContext = null
    ) {
      var crunchyReporter = new LORVARELAnalyticsCrunchyReporter(crunchyParams, log);
      return useKeepAlive.fold<LORVARELAnalyticsPipelineStage<ICrunchyEvent, LazyVal<Future<bool>>>>(
        crunchyReporter,
        keepAlive => LORVARELAnalyticsKeepAlive.a<
          ICrunchyEvent, AE_CrunchySessionKeepAlive, LazyVal<Future<bool>>
        >(
          crunchyReporter, keepAlive, "crunchy", AE_CrunchySessionKeepAlive.instance, log, timeContext
        )
      );
    }

    public LORVARELAnalyticsReport report(IAnalyticsEvent data) => fanOut.report(data);
  }
}
