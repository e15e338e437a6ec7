/*
 * Turns a Google Analytics install referrer into a "referrer" event. The raw referrer string and
 * whether this is the first report are always included. The document referrer and each campaign
 * field are Option values added through addOptAnd.
 */
using System.Collections.Generic;
using com.beltelor.GoogleAnalytics;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_Referrer : IAnalyticsEvent, ICrunchyEvent {
    public readonly GAReferrer referrer;
    public readonly bool firstReport;

    public AE_Referrer(GAReferrer referrer, bool firstReport) {
      this.referrer = referrer;
      this.firstReport = firstReport;
    }

    public CrunchyData crunchy { get {
      // Keys here use hyphens, unlike the underscores in the bootup and retention events.
      return new CrunchyData(
        "referrer", 
        new Dictionary<string, string> {
          { "raw", referrer.raw},
          { "first-report", firstReport.s() }
        }
        .addOptAnd("document-ref", referrer.documentReferrer)
        .addOptAnd("campaign-name", referrer.campaignName)
        .addOptAnd("campaign-source", referrer.campaignSource)
        .addOptAnd("campaign-medium", referrer.campaignMedium)
        .addOptAnd("campaign-keyword", referrer.campaignKeyword)
        .addOptAnd("campaign-content", referrer.campaignContent)
        .addOptAnd("campaign-id", referrer.campaignId)
      );
    } }
  }
}
