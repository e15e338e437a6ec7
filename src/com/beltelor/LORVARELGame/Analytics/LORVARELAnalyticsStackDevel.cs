/*
 * Development analytics that logs every event at debug level. It forwards only Crunchy events, and
 * only when Crunchy parameters were given, to a Crunchy stage with the default keep-alive.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Net;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Analytics {
  public class LORVARELAnalyticsStackDevel : LORVARELAnalytics {
    readonly ILog log;
    readonly Option<LORVARELAnalyticsPipelineStage<ICrunchyEvent, LazyVal<Future<bool>>>> customCrunchy;

    public LORVARELAnalyticsStackDevel(Option<CrunchyParams> crunchyParams, ILog log) {
      this.log = log;
      // Built once here, so its keep-alive starts with the stack rather than with the first event.
      customCrunchy = crunchyParams.map<LORVARELAnalyticsPipelineStage<ICrunchyEvent, LazyVal<Future<bool>>>>(
          p => LORVARELAnalyticsStack.crunchy(p, LORVARELGameAnalytics.DEFAULT_KEEP_ALIVE.some(), log)
      );
    }

    /// <summary>
    /// One shared report whose Crunchy result is an already successful future. It is returned for
    /// every event, whatever the forwarded Crunchy stage does.
    /// </summary>
    static readonly LORVARELAnalyticsReport reported =
      new LORVARELAnalyticsReport(F.lazy(Future.successful(true)));

    public LORVARELAnalyticsReport report(IAnalyticsEvent data) {
      if (log.isDebug()) log.debug($"{nameof(LORVARELAnalyticsStackDevel)}: {data}");
      foreach (var crunchy in customCrunchy)
      foreach (var e in F.opt(data as ICrunchyEvent))
        crunchy.report(e);
      return reported;
    }
  }
}
