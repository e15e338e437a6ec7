/*
 * Reports a GA referrer, when one is present, through the full analytics pipeline. A
 * caller-supplied flag tells AE_Referrer whether the referrer still needs reporting, and the flag
 * is set only after the Crunchy result completes successfully.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.Analytics {
  public static class LORVARELAnalyticsReportReferrer {
    public static readonly PrefVal<bool> referrerReported =
      PrefVal.player.boolean("LORVARELAnalyticsReal_referrerReported", false, true);

    public static void report(
      LORVARELAnalytics backing, Ref<bool> referrerReported, Option<GAReferrer> referrerOpt
    ) {
      foreach (var referrer in referrerOpt) {
        var referrerShouldBeReported = !referrerReported.value;
        var report = backing.report(new AE_Referrer(referrer, referrerShouldBeReported));
        if (referrerShouldBeReported) {
          // A failed delivery leaves the flag false, so the next call with a referrer marks it for
          // reporting again.
          report.crunchyResult.get.onComplete(success => {
            if (success) referrerReported.value = true;
          });
        }
      }
    }
  }
}
