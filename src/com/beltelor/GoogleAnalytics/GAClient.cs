using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Net;

namespace com.beltelor.GoogleAnalytics {
  /// <summary>
  /// Posts each hit, in the Measurement Protocol's form, to the collect url once per tracking id,
  /// with the install's campaign values when its referrer has them.
  /// </summary>
  public class GAClient : IGAClient {
    readonly Url collectUrl;
    readonly ImmutableArray<string> trackingIds;
    readonly string clientId, appName, appVersion;
    readonly Option<GAReferrer> referrer;

    public GAClient(
      Url collectUrl, ImmutableArray<string> trackingIds, string clientId, string appName,
      string appVersion, Option<GAReferrer> referrer
    ) {
      this.collectUrl = collectUrl;
      this.trackingIds = trackingIds;
      this.clientId = clientId;
      this.appName = appName;
      this.appVersion = appVersion;
      this.referrer = referrer;
    }

    public void Event(GAEvent evt) => send("event", F.kv("ec", appName), F.kv("ea", evt.action));
    public void AppView(GAAppView appView) => send("screenview", F.kv("cd", appView.screenName));
    public void Timing(GATiming timing) => send(
      "timing", F.kv("utc", timing.category), F.kv("utv", timing.variable),
      F.kv("utt", timing.milliseconds.ToString())
    );

    void send(string hitType, params KeyValuePair<string, string>[] hit) {
      foreach (var trackingId in trackingIds) {
        var qs = QueryString.build(new[] {
          F.kv("v", "1"), F.kv("tid", trackingId), F.kv("cid", clientId), F.kv("an", appName),
          F.kv("av", appVersion), F.kv("t", hitType)
        });
        foreach (var kv in hit) qs.append(kv.Key, kv.Value);
        foreach (var r in referrer) {
          void opt(string key, Option<string> value) { foreach (var v in value) qs.append(key, v); }
          opt("dr", r.documentReferrer);
          opt("cn", r.campaignName);
          opt("cs", r.campaignSource);
          opt("cm", r.campaignMedium);
          opt("ck", r.campaignKeyword);
          opt("cc", r.campaignContent);
          opt("ci", r.campaignId);
        }
        new UnityEngine.WWW(collectUrl.url, System.Text.Encoding.UTF8.GetBytes(qs.queryString));
      }
    }
  }
}
