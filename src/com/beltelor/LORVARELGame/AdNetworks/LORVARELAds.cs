namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>The game's ads: only its name here; the ads part holds it in full.</summary>
  public class LORVARELAds { }
}
