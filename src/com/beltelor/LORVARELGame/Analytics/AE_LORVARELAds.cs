using System.Collections.Immutable;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// One step of one network's fetch of one ad type.
  /// </summary>
  public class AE_LORVARELAds_AdFetch : IAnalyticsEvent, ICrunchyEvent {
    public readonly AdNetwork network;
    public readonly AdType type;
    public readonly AdFetchReportState state;

    public AE_LORVARELAds_AdFetch(AdNetwork network, AdType type, AdFetchReportState state) {
      this.network = network;
      this.type = type;
      this.state = state;
    }

    /// <summary>
    /// The event name and keys are what the report receives; renaming them changes the reported
    /// data.
    /// </summary>
    public CrunchyData crunchy => new CrunchyData("ad_fetch", ImmutableArray.Create(
      F.kv("network", network.name()), F.kv("type", type.s(AdType_.str)), F.kv("state", state.s(AdFetchReportState_.str))
    ));

    public override string ToString() => $"{nameof(AE_LORVARELAds_AdFetch)}({network}, {type}, {state})";
  }

  /// <summary>
  /// Whether a network's provider was set up.
  /// </summary>
  public class AE_LORVARELAds_AdNetworkInit : IAnalyticsEvent, ICrunchyEvent {
    public readonly AdNetwork network;
    public readonly bool status;

    public AE_LORVARELAds_AdNetworkInit(AdNetwork network, bool status) {
      this.network = network;
      this.status = status;
    }

    /// <summary>
    /// The status goes out as "ok" or "error".
    /// </summary>
    public CrunchyData crunchy => new CrunchyData("ad_network_init", ImmutableArray.Create(
      F.kv("network", network.name()), F.kv("status", status ? "ok" : "error")
    ));
  }

  /// <summary>
  /// A fallback interstitial of a game, by its Android SKU, shown or clicked.
  /// </summary>
  public class AE_LORVARELAds_FallbackInterstitial : IAnalyticsEvent, ICrunchyEvent {
    public enum Kind : byte { Shown, Clicked }
    public readonly Kind kind;
    public readonly string androidSku;

    public AE_LORVARELAds_FallbackInterstitial(Kind kind, string androidSku) {
      this.kind = kind;
      this.androidSku = androidSku;
    }

    /// <summary>
    /// Every kind but Shown is sent as "clicked", so a new kind would be reported as a click. The
    /// SKU goes out under the key "sku".
    /// </summary>
    public CrunchyData crunchy => new CrunchyData("fallback_interstitial", ImmutableArray.Create(
      F.kv("kind", kind == Kind.Shown ? "shown" : "clicked"), F.kv("sku", androidSku)
    ));
  }
}
