using System;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Bindings.com.google.android.gms.ads.identifier;
using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.FlurryAnalytics.com.flurry.android;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// The game's analytics: its stack, the collector's session values, who the player is.
  /// </summary>
  public static partial class LORVARELGameAnalytics {
    /// <summary>
    /// How often a keep-alive goes to GA and the collector while nothing else is reported.
    /// </summary>
    public static readonly Duration DEFAULT_KEEP_ALIVE = Duration.fromSeconds(60);

    /// <summary>
    /// This install's analytics id: a new GUID the first time it is read, kept from then on.
    /// </summary>
    public static readonly ClientId clientId = new ClientId();

    public sealed class ClientId : Val<string> {
      const string KEY = "LORVARELGameAnalytics_clientId";

      public string value {
        get {
          if (!PlayerPrefs.HasKey(KEY)) PlayerPrefs.SetString(KEY, Guid.NewGuid().ToString());
          return PlayerPrefs.GetString(KEY);
        }
      }

      public override string ToString() => value;
    }

    const string SESSION_KEY = "LORVARELGameAnalytics_hadSession";

    /// <summary>
    /// Whether this run of the game is the install's first.
    /// </summary>
    public static readonly bool firstSession = startSession();

    static bool startSession() {
      var first = !PlayerPrefs.HasKey(SESSION_KEY);
      PlayerPrefs.SetInt(SESSION_KEY, 1);
      return first;
    }

    /// <summary>
    /// The device's advertising id, on Android.
    /// </summary>
    public static Option<AdvertisingIdClientInfo> androidAdvertisingIdClientInfo =>
      Application.platform == RuntimePlatform.Android
        ? F.some(AdvertisingIdClient.getAdvertisingIdInfo(AndroidActivity.current))
        : Option<AdvertisingIdClientInfo>.None;

    /// <summary>
    /// The collector's session values; the custom collector url wins when set.
    /// </summary>
    public static CrunchyParams crunchy(
      Option<GeocodeResult> deviceGeocoding, Future<Option<string>> experimentName
    ) => new CrunchyParams(
      CrunchyVersion.default_, GeneratedBuildInfo.customCrunchyUrl.getOrElse(GeneratedBuildInfo.crunchyUrl),
      GeneratedBuildInfo.productShortName, clientId.value, deviceGeocoding.map(g => g.countryCode),
      GeneratedBuildInfo.gameVariantName, experimentName
    );

    /// <summary>
    /// The production stack: GA, Firebase (on Android, when the part is in), Flurry, the collector.
    /// </summary>
    public static LORVARELAnalytics stack(
      Option<GeocodeResult> deviceGeocoding, Future<Option<string>> experimentName,
      LORVARELAnalyticsSettings settings, ILog log
    ) => new LORVARELAnalyticsStack(
      new LORVARELAnalyticsDependencies(
        LORVARELAnalyticsGAClient.create(clientId.value), settings,
        Parts.firebase && Application.platform == RuntimePlatform.Android
          ? new FirebaseAnalytics(AndroidActivity.current)
          : FirebaseAnalyticsNoOp.instance,
        NoOpFlurryAgent.instance, crunchy(deviceGeocoding, experimentName)
      ),
      log, DEFAULT_KEEP_ALIVE.some()
    );
  }
}
