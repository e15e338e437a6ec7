using System;
using System.Collections.Immutable;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Data;

/// <summary>
/// The build's facts that analytics and error reports read. The addresses come from environment
/// variables (the tests and the Player point them at the server stand-in): the collector
/// (CRUNCHY_URL, or CUSTOM_CRUNCHY_URL for testing builds), Google Analytics' collect url (GA_URL)
/// and tracking ids (ANALYTICS_IDS, comma separated), and the error server's DSN (SENTRY_DSN).
/// </summary>
public static partial class GeneratedBuildInfo {
  public const string productName = "Kids Racing";
  public static string bundleIdentifier => UnityEngine.Application.identifier;
  public static string bundleVersion => UnityEngine.Application.version;

  public static Option<Url> customCrunchyUrl => envUrl("CUSTOM_CRUNCHY_URL");
  /// <summary>
  /// Empty when unset: the collector requests then fail and are logged.
  /// </summary>
  public static Url crunchyUrl => envUrl("CRUNCHY_URL").getOrElse(new Url(""));
  public static Option<Url> gaUrl => envUrl("GA_URL");
  public static string[] analyticsIds =>
    (Environment.GetEnvironmentVariable("ANALYTICS_IDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
  public static string sentryDSN => Environment.GetEnvironmentVariable("SENTRY_DSN") ?? "";
}
