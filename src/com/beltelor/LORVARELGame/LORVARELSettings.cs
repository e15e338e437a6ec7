using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Logger.Reporting;
using UnityEngine;
using static com.beltelor.CalroRa.Functional.F;
using static com.beltelor.CalroRa.Logger.ErrorReporter;
using Assets.Code.Screens;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELSettings {
    /// <summary>
    /// Landscape orientation; every flag here is read once at start-up, so changing it needs a new
    /// build.
    /// </summary>
    public static readonly bool portrait = false;
    public static readonly bool androidUseStableLayout = true;
    /// <summary>
    /// The screen never sleeps; no timeout value is computed from it here.
    /// </summary>
    public static readonly int screenTimeout = SleepTimeout.NeverSleep;
    
    public static readonly AppInfo appInfo = new AppInfo(
      GeneratedBuildInfo.bundleIdentifier, GeneratedBuildInfo.bundleVersion, GeneratedBuildInfo.productName
    );

    /// <summary>
    /// Assigned only in the static constructor, after the console hook is installed.
    /// </summary>
    public static readonly ConfigUrls configurationUrls;

    /// <summary>
    /// Read lazily when a report is tagged, so the screen open at the time of the error is the one
    /// recorded.
    /// </summary>
    public static Option<IUsableScreen> currentScreen = Option<IUsableScreen>.None;

    public static string appName => appInfo.productName;
    public static string appVersion => appInfo.bundleVersion;

    #pragma warning disable 1998
    /// <summary>
    /// A DSN that fails to parse is logged and yields no Sentry target; reporting setup still
    /// proceeds with an empty DSN option.
    /// </summary>
    public static readonly Option<ErrorReportingData> errorReportingData = some(new ErrorReportingData(appInfo,
      SentryAPI.DSN.fromDSN(GeneratedBuildInfo.sentryDSN).tap(e =>
        e.leftValue.forEach(msg => {if (Log.isError) Log.error("Error while parsing sentry DSN: " + msg); })
      ).rightValue,
      true,
      addTags => { foreach (var screen in currentScreen) addTags("CurrentScreen", screen.ToString()); }
    ));
    #pragma warning restore 1998

    #pragma warning disable 1998
    /// <summary>
    /// Built from appName and appVersion, which need appInfo to be initialised first; static field
    /// order matters.
    /// </summary>
    public static readonly Option<GoogleAnalyticsInitData> analytics =
      some(new GoogleAnalyticsInitData(GeneratedBuildInfo.analyticsIds, appName, appVersion));
    #pragma warning restore 1998
    
    static LORVARELSettings() {
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor("LORVARELSettings");
        registrar.register("Sentry DSN", () => GeneratedBuildInfo.sentryDSN);
      };

      // A custom x-promo test URL wins over the build's x-promo URL and skips server header
      // checks; only the production URL is header-checked. If neither is set the result stays
      // empty.
      var xpromoUrls =
        GeneratedBuildInfo.customXPromoTestConfig.map(url => urlToFetcherUrls(url, checkServerHeaders: false)) ||
        GeneratedBuildInfo.xpromoUrl.map(url => urlToFetcherUrls(url, checkServerHeaders: true));
      var defaultUrls = ConfigUrls.PRODUCTION_URLS;
      // Argument order must match the ConfigUrls constructor: common, game, LORVAREL game, x-promo.
      configurationUrls = new ConfigUrls(
        debugConfigUrl(GeneratedBuildInfo.customTestGameCommonConfig, defaultUrls),
        debugConfigUrl(GeneratedBuildInfo.customTestGameConfig, defaultUrls),
        debugConfigUrl(GeneratedBuildInfo.customLORVARELGameTestConfig, defaultUrls),
        xpromoUrls
      );
    }

    static LORVARELConfigFetcherUrls urlToFetcherUrls(Url url, bool checkServerHeaders) =>
      new LORVARELConfigFetcherUrls(ImmutableArray.Create(url), checkServerHeaders);

    /// <summary>
    /// Without a custom URL the production list is used and the debug server header is checked; a
    /// custom URL is used alone, unchecked.
    /// </summary>
    static LORVARELConfigFetcherUrls debugConfigUrl(
      Option<Url> custom, ImmutableArray<Url> defaultValues
    ) => custom.fold(
      () => new LORVARELConfigFetcherUrls(defaultValues, checkServerHeaders: true), 
      a => urlToFetcherUrls(a, checkServerHeaders: false)
    );
  }
}
