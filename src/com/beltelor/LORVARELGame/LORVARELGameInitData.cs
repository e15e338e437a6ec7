using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Logger.Reporting;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// The constructor keeps the caller's array itself, not a copy, so later changes to that array
  /// show through here.
  /// </summary>
  public struct GoogleAnalyticsInitData {
    public readonly string[] trackingIds;
    public readonly string applicationName, applicationVersion;

    public GoogleAnalyticsInitData(
      string[] trackingIds, string applicationName, string applicationVersion
    ) {
      this.trackingIds = trackingIds;
      this.applicationName = applicationName;
      this.applicationVersion = applicationVersion;
    }
  }

  /// <summary>
  /// Settings for error reporting.
  /// </summary>
  public struct ErrorReportingData {
    public readonly ErrorReporter.AppInfo appInfo;
    public readonly Option<SentryAPI.DSN> sentryDsn;
    public readonly bool onlySendUniqueErrors;
    public readonly Act<SentryAPI.ExtraData.AddTag> addTags;
    public readonly Act<SentryAPI.ExtraData.AddExtra> addExtras;

    public ErrorReportingData(
      ErrorReporter.AppInfo appInfo, Option<SentryAPI.DSN> sentryDsn,
      bool onlySendUniqueErrors,
      Act<SentryAPI.ExtraData.AddTag> addTags=null,
      Act<SentryAPI.ExtraData.AddExtra> addExtras=null
    ) {
      this.appInfo = appInfo;
      this.sentryDsn = sentryDsn;
      this.onlySendUniqueErrors = onlySendUniqueErrors;
      // Null callbacks become ones that add nothing, so readers can call them without a null
      // check. A default(ErrorReportingData) skips this constructor and leaves both null.
      this.addTags = addTags ?? (add => {});
      this.addExtras = addExtras ?? (add => {});
    }
  }
}
