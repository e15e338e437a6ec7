namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// One stage of the analytics pipeline: takes an event and hands it on.
  /// </summary>
  public interface LORVARELAnalyticsPipelineStage<in A> where A : IAnalyticsEvent {
    void report(A data);
  }

  public interface LORVARELAnalyticsPipelineStage<in A, out R> where A : IAnalyticsEvent {
    R report(A data);
  }
}
