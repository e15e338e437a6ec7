using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.AdNetworks;

namespace com.beltelor.LORVARELGame.FallbackAds {
  /// <summary>
  /// The fallback interstitial, when the controller has games to show.
  /// </summary>
  public class FallbackAdsCfg {
    public readonly Fn<Option<ShowInterstitialFn>> interstitialFn;
    public FallbackAdsCfg(Fn<Option<ShowInterstitialFn>> interstitialFn) { this.interstitialFn = interstitialFn; }
  }
}
