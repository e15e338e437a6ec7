/*
 * Pipeline stage that wraps another and sends it a fixed keep-alive event after keepAlivePeriod
 * passes without reports. Every report cancels the pending coroutine and starts a new one before
 * forwarding, so the timer restarts on each event. The keep-alive itself goes straight to backing
 * and does not restart the timer.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.Analytics {
  public static class LORVARELAnalyticsKeepAlive {
    /// <summary>
    /// Fills a null time context through TimeContext.orDefault. The constructor does no such check,
    /// so direct callers must pass a non-null context.
    /// </summary>
    public static LORVARELAnalyticsKeepAlive<A, KeepAliveEvt, R> a<A, KeepAliveEvt, R>(
      LORVARELAnalyticsPipelineStage<A, R> backing, 
      Duration keepAlivePeriod, string forService, KeepAliveEvt keepAliveEvt,
      ILog log, ITimeContext timeContext = null
    ) where A : IAnalyticsEvent where KeepAliveEvt : AE_SessionKeepAlive, A =>
      new LORVARELAnalyticsKeepAlive<A, KeepAliveEvt, R>(
        backing, keepAlivePeriod, forService, keepAliveEvt, log, TimeContext.orDefault(timeContext)
      );
  }

  public class LORVARELAnalyticsKeepAlive<A, KeepAliveEvt, R> : 
    LORVARELAnalyticsPipelineStage<A>, LORVARELAnalyticsPipelineStage<A, R> 
  where A : IAnalyticsEvent where KeepAliveEvt : AE_SessionKeepAlive, A {
    public readonly LORVARELAnalyticsPipelineStage<A, R> backing;
    public readonly Duration keepAlivePeriod;
    public readonly string forService;
    public readonly ILog log;
    public readonly ITimeContext timeContext;
    public readonly KeepAliveEvt keepAliveEvt;
    
    Coroutine keepAliveCoroutine;

    public LORVARELAnalyticsKeepAlive(
      LORVARELAnalyticsPipelineStage<A, R> backing, Duration keepAlivePeriod, string forService,
      KeepAliveEvt keepAliveEvt, ILog log, ITimeContext timeContext
    ) {
      this.backing = backing;
      this.keepAlivePeriod = keepAlivePeriod;
      this.forService = forService;
      this.log = log;
      this.keepAliveEvt = keepAliveEvt;
      this.timeContext = timeContext;
      // Scheduling starts as soon as the stage exists, before any report.
      keepAliveCoroutine = createKeepAliveCoroutine();
    }

    public R report(A data) {
      updateKeepAlive();
      return backing.report(data);
    }

    void updateKeepAlive() {
      // Stopping first keeps a single coroutine per stage, and only this field refers to it.
      keepAliveCoroutine.stop();
      keepAliveCoroutine = createKeepAliveCoroutine();
    }

    Coroutine createKeepAliveCoroutine() => timeContext.every(
      keepAlivePeriod,
      () => {
        if (log.isVerbose())
          log.verbose($"Dispatching analytics keep alive to {forService}");
        backing.report(keepAliveEvt);
        return true;
      },
      $"Analytics keep alive for {forService}"
    );

    void LORVARELAnalyticsPipelineStage<A>.report(A data) => report(data);
  }
}
