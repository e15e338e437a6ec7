using System.Collections.Immutable;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Functional;
using com.beltelor.GoogleAnalytics;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// The game's Google Analytics client and the install referrer it tags hits with.
  /// </summary>
  public static class LORVARELAnalyticsGAClient {
    /// <summary>
    /// The referrer the store gave at install (Android only).
    /// </summary>
    public static Option<GAReferrer> referrer =>
      Application.platform == RuntimePlatform.Android
        ? AndroidActivity.installReferrer.map(GAReferrer.fromQueryString)
        : Option<GAReferrer>.None;

    /// <summary>
    /// Posts to the collect url the build's settings give; with none set, hits are dropped.
    /// </summary>
    public static IGAClient create(string clientId) => GeneratedBuildInfo.gaUrl.fold<IGAClient>(
      NoOpGAClient.instance,
      url => new GAClient(
        url, GeneratedBuildInfo.analyticsIds.ToImmutableArray(), clientId,
        GeneratedBuildInfo.productName, LORVARELGame.appVersion, referrer
      )
    );

    class NoOpGAClient : IGAClient {
      public static readonly NoOpGAClient instance = new NoOpGAClient();
      public void Event(GAEvent evt) { }
      public void AppView(GAAppView appView) { }
      public void Timing(GATiming timing) { }
    }
  }
}
