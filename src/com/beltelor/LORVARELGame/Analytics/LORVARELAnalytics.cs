using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// Where the game reports its analytics events.
  /// </summary>
  public interface LORVARELAnalytics {
    LORVARELAnalyticsReport report(IAnalyticsEvent data);
  }

  /// <summary>
  /// What became of one reported event: crunchyResult completes with whether the collector took
  /// it (false when the event is not a collector event).
  /// </summary>
  public struct LORVARELAnalyticsReport {
    public readonly LazyVal<Future<bool>> crunchyResult;
    public LORVARELAnalyticsReport(LazyVal<Future<bool>> crunchyResult) { this.crunchyResult = crunchyResult; }
  }

  /// <summary>
  /// Hands each event to every service stage whose kind of event it is.
  /// </summary>
  public class LORVARELAnalyticsFanOut : LORVARELAnalytics {
    static readonly LazyVal<Future<bool>> notCrunchy = F.lazy(Future.successful(false));

    readonly LORVARELAnalyticsPipelineStage<IConvertableToGA> ga;
    readonly LORVARELAnalyticsPipelineStage<IFirebaseEvent> firebase;
    readonly LORVARELAnalyticsPipelineStage<IFlurryEvent> flurry;
    readonly LORVARELAnalyticsPipelineStage<ICrunchyEvent, LazyVal<Future<bool>>> crunchy;

    public LORVARELAnalyticsFanOut(
      LORVARELAnalyticsPipelineStage<IConvertableToGA> ga,
      LORVARELAnalyticsPipelineStage<IFirebaseEvent> firebase,
      LORVARELAnalyticsPipelineStage<IFlurryEvent> flurry,
      LORVARELAnalyticsPipelineStage<ICrunchyEvent, LazyVal<Future<bool>>> crunchy
    ) {
      this.ga = ga;
      this.firebase = firebase;
      this.flurry = flurry;
      this.crunchy = crunchy;
    }

    public LORVARELAnalyticsReport report(IAnalyticsEvent data) {
      if (data is IConvertableToGA gaEvt) ga.report(gaEvt);
      if (data is IFirebaseEvent firebaseEvt) firebase.report(firebaseEvt);
      if (data is IFlurryEvent flurryEvt) flurry.report(flurryEvt);
      return new LORVARELAnalyticsReport(data is ICrunchyEvent c ? crunchy.report(c) : notCrunchy);
    }
  }
}
