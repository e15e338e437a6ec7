using com.beltelor.CalroRa.Functional;

namespace com.beltelor.GoogleAnalytics {
  /// <summary>
  /// A Google Analytics event hit.
  /// </summary>
  public class GAEvent {
    public readonly string action;
    public GAEvent(string action) { this.action = action; }
    public override string ToString() => $"{nameof(GAEvent)}({action})";
  }

  /// <summary>
  /// A screen view hit.
  /// </summary>
  public class GAAppView {
    public readonly string screenName;
    public GAAppView(string screenName) { this.screenName = screenName; }
  }

  /// <summary>
  /// A user timing hit.
  /// </summary>
  public class GATiming {
    public readonly string category, variable;
    public readonly int milliseconds;
    public GATiming(string category, string variable, int milliseconds) {
      this.category = category;
      this.variable = variable;
      this.milliseconds = milliseconds;
    }
  }

  public interface IGAClient {
    void Event(GAEvent evt);
    void AppView(GAAppView appView);
    void Timing(GATiming timing);
  }

  /// <summary>
  /// Where the install came from: the store's referrer string and the campaign values read from
  /// its utm_* parameters.
  /// </summary>
  public class GAReferrer {
    public readonly string raw;
    public readonly Option<string>
      documentReferrer, campaignName, campaignSource, campaignMedium, campaignKeyword,
      campaignContent, campaignId;

    public GAReferrer(
      string raw, Option<string> documentReferrer = default, Option<string> campaignName = default,
      Option<string> campaignSource = default, Option<string> campaignMedium = default,
      Option<string> campaignKeyword = default, Option<string> campaignContent = default,
      Option<string> campaignId = default
    ) {
      this.raw = raw;
      this.documentReferrer = documentReferrer;
      this.campaignName = campaignName;
      this.campaignSource = campaignSource;
      this.campaignMedium = campaignMedium;
      this.campaignKeyword = campaignKeyword;
      this.campaignContent = campaignContent;
      this.campaignId = campaignId;
    }

    public static GAReferrer fromQueryString(string raw) {
      var q = System.Web.HttpUtility.ParseQueryString(raw);
      Option<string> get(string key) => F.opt(q[key]);
      return new GAReferrer(
        raw, get("referrer"), get("utm_campaign"), get("utm_source"), get("utm_medium"),
        get("utm_term"), get("utm_content"), get("utm_id")
      );
    }

    public override string ToString() => $"{nameof(GAReferrer)}({raw})";
  }
}
