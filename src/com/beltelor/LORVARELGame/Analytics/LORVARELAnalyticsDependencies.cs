using System.Collections.Immutable;
using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.CalroRa.Data;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.FlurryAnalytics.com.flurry.android;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// The services the production stack reports to.
  /// </summary>
  public struct LORVARELAnalyticsDependencies {
    public readonly IGAClient gaClient;
    public readonly LORVARELAnalyticsSettings settings;
    public readonly IFirebaseAnalytics firebaseAnalytics;
    public readonly IFlurryAgent flurry;
    public readonly CrunchyParams crunchy;

    public LORVARELAnalyticsDependencies(
      IGAClient gaClient, LORVARELAnalyticsSettings settings, IFirebaseAnalytics firebaseAnalytics,
      IFlurryAgent flurry, CrunchyParams crunchy
    ) {
      this.gaClient = gaClient;
      this.settings = settings;
      this.firebaseAnalytics = firebaseAnalytics;
      this.flurry = flurry;
      this.crunchy = crunchy;
    }
  }

  /// <summary>
  /// Analytics settings that the remote config sets while the game runs: the names of the events
  /// GA may get (none until the config arrives).
  /// </summary>
  public class LORVARELAnalyticsSettings {
    public static readonly LORVARELAnalyticsSettings instance = new LORVARELAnalyticsSettings();

    public readonly Ref<ImmutableHashSet<string>> gaWhitelist = Ref.a(ImmutableHashSet<string>.Empty);
  }
}
