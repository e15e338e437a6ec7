/*
 * Lists the ad formats, each with a lowercase string name and a one-byte serialized form.
 */
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdType : byte {
    Banner, Interstitial, Rewarded, Offerwall
  }

  public static class AdType_ {
    public static readonly Str<AdType> str =
      new Str.LambdaStr<AdType>(t => {
        switch (t) {
          case AdType.Banner: return "banner";
          case AdType.Interstitial: return "interstitial";
          // Rewarded ads are named "incentivized", not after the member.
          case AdType.Rewarded: return "incentivized";
          case AdType.Offerwall: return "offerwall";
          default: return F.matchErr<string>(nameof(AdType), t.ToString());
        }
      });

    /// <summary>
    /// The byte is the enum's numeric value (Banner 0 up to Offerwall 3), so reordering members
    /// changes what stored bytes mean.
    /// </summary>
    public static readonly ISerializedRW<AdType> serializedRW =
      SerializedRW.byte_.mapTry((byte b) => (AdType) b, (AdType t) => (byte) t);
  }
}
