using System.Collections.Generic;
using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.crash;
using com.beltelor.CalroRa.Collection;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using static com.beltelor.CalroRa.Logger.ErrorReporter;
using static com.beltelor.CalroRa.Logger.Reporting.SentryAPI;
using UnityEngine;
using F = com.beltelor.CalroRa.Functional.F;
using AddTag = com.beltelor.CalroRa.Logger.Reporting.SentryAPI.ExtraData.AddTag;
using RuntimePlatform = UnityEngine.RuntimePlatform;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELErrorReporting {
    /// <summary>
    /// Empty on purpose: calling it forces the static constructor to run, which registers the
    /// reporters.
    /// </summary>
    public static void init() {}

    #pragma warning disable 1692
    static LORVARELErrorReporting() {
      // Firebase reporting is registered only on Android, and only when the firebase part is on.
      if (Parts.firebase && Application.platform == RuntimePlatform.Android) {
        new FirebaseCrash().createOnError().registerToUnity();
        if (Log.isDebug) Log.rdebug("Registered Firebase error reporter");
      }
      else if (Log.isDebug) Log.rdebug(
        $"Not registering Firebase error reporter: part enabled={Parts.firebase}," +
        $" platform={Application.platform}"
      );

      // Sentry is registered only when reporting data and a parsed DSN both exist.
      foreach (var eData in LORVARELSettings.errorReportingData) {
        foreach (var sentryDsn in eData.sentryDsn) {
          var extraData = new ExtraData(
            add => {
              // An unset variant is sent as an empty string so the tag is always present.
              add("GameVariant", GeneratedBuildInfo.gameVariantName.getOrElse(""));
              eData.addTags(add);
            },
            eData.addExtras
          );

          var ui = new UserInterface(
            new These<UserInterface.Id, UserInterface.IpAddress>(new UserInterface.Id(LORVARELGameAnalytics.clientId.value)),
            userEmail: F.none<string>(),
            userIpAddress: F.none<string>(),
            extra: new Dictionary<string, string> {
              {"LORVARELGameSegment", LORVARELGameAnalytics.segment.value.ToString()}
            }.asReadOnly()
          );

          var sendOnErrorData = new SendOnErrorData("tlpgame", eData.appInfo, extraData, ui.some());

          // In the editor errors are only logged against the DSN; builds send them to Sentry,
          // optionally deduplicated.
          var onError = UnityEngine.Application.isEditor
          ? sendOnErrorData.createLogOnError(sentryDsn)
          : sendOnErrorData.createSendOnError(
              sentryDsn.reportingUrl, sentryDsn.keys, eData.onlySendUniqueErrors
            );
          
          onError.registerToUnity();
          if (Log.isDebug) Log.rdebug("Registered sentry error reporter");
        }
      }
    }
  }
}
