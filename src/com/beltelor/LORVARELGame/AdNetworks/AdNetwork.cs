namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// The ad networks, in the order AdNetwork_.map names them; stored by their number.
  /// </summary>
  public enum AdNetwork : ushort {
    AdBuddiz, AdColony, AdMob, Appodeal, UnityAds, AppLovin,
    Chartboost, iAd, InMobi, Inneractive, RevMob, MoPub,
    Supersonic, Smaato, SmaatoVideo, Ogury, SuperAwesome, SuperAwesomeVideo,
    InLocoMedia, Kidoz, AgeQuestion, TestNetwork, WildTangent, FlyMob,
    GreedyGame, MobFox, Ampiri, Appnext, Amazon, Mediabrix,
    Fallback, Epom, Airpush, LoopMe, LoopMe2, LoopMe3,
    LoopMe4, LoopMe5, LoopMe6, LoopMe7, LoopMe8, AerServ
  }
}
