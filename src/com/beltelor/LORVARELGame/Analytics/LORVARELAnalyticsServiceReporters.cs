using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.CalroRa.Logger;
using com.beltelor.LORVARELGame.FlurryAnalytics.com.flurry.android;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// Logs events to Firebase; one that Firebase would refuse is logged as an error instead.
  /// </summary>
  public class LORVARELAnalyticsFirebaseReporter : LORVARELAnalyticsPipelineStage<IFirebaseEvent> {
    readonly IFirebaseAnalytics firebase;
    readonly ILog log;

    public LORVARELAnalyticsFirebaseReporter(IFirebaseAnalytics firebase, ILog log) {
      this.firebase = firebase;
      this.log = log;
    }

    public void report(IFirebaseEvent data) {
      var converted = data.toFirebase();
      // An event that fails conversion is only logged, never sent.
      foreach (var errors in converted.leftValue)
        if (log.isError()) log.error($"Can't send {data.eventName} to Firebase: {string.Join("; ", errors)}");
      foreach (var evt in converted.rightValue) firebase.logEvent(evt);
    }
  }

  public class LORVARELAnalyticsFlurryReporter : LORVARELAnalyticsPipelineStage<IFlurryEvent> {
    readonly IFlurryAgent flurry;
    public LORVARELAnalyticsFlurryReporter(IFlurryAgent flurry) { this.flurry = flurry; }

    public void report(IFlurryEvent data) {
      var parameters = data.flurryParams();
      // With no parameters the overload without them is used.
      if (parameters.Count == 0) flurry.logEvent(data.eventName);
      else flurry.logEvent(data.eventName, parameters);
    }
  }
}
