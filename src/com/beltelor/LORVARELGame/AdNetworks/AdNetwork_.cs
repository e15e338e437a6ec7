/*
 * Translates the AdNetwork enum to and from its text and binary forms. The two-way map is the one
 * table behind both text directions: name and str look a network up to get its lowercase key,
 * while cfgParser reads a config string and looks it up on the string side. serializedRW does not
 * use the map and stores the enum's numeric value as a ushort.
 */
using com.beltelor.CalroRa.Collection;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public static class AdNetwork_ {
    public static string name(this AdNetwork network) => str.asString(network);
    
    /// <summary>
    /// Serialization round-trips through the numeric enum value, so stored data keeps its meaning
    /// only while existing members keep their numbers. The cast back accepts any ushort, including
    /// one with no named member.
    /// </summary>
    public static readonly ISerializedRW<AdNetwork> serializedRW = SerializedRW.mapTry(
      SerializedRW.uShort,
      (ushort u) => (AdNetwork) u,
      (AdNetwork an) => (ushort) an
    );

    public static readonly Config.Parser<AdNetwork> cfgParser =
      Config.stringParser.flatMap((_, s) => map.get(s));

    /// <summary>
    /// Keys are lowercase and some use hyphens, as in "smaato-video". Because the map is two-way,
    /// every string must be unique as well as every network. A network missing here has no key for
    /// str, name or cfgParser.
    /// </summary>
    public static readonly BiMap<AdNetwork, string> map = new BiMap<AdNetwork, string> {
      { AdNetwork.AdBuddiz, "adbuddiz" },
      { AdNetwork.AdColony, "adcolony" },
      { AdNetwork.AdMob, "admob" },
      { AdNetwork.Appodeal, "appodeal" },
      { AdNetwork.UnityAds, "unityads" },
      { AdNetwork.AppLovin, "applovin" },
      { AdNetwork.Chartboost, "chartboost" },
      { AdNetwork.iAd, "iad" },
      { AdNetwork.InMobi, "inmobi" },
      { AdNetwork.Inneractive, "inneractive" },
      { AdNetwork.RevMob, "revmob" },
      { AdNetwork.MoPub, "mopub" },
      { AdNetwork.Supersonic, "supersonic" },
      { AdNetwork.Smaato, "smaato" },
      { AdNetwork.SmaatoVideo, "smaato-video" },
      { AdNetwork.Ogury, "ogury" },
      { AdNetwork.SuperAwesome, "superawesome" },
      { AdNetwork.SuperAwesomeVideo, "superawesome-video" },
      { AdNetwork.InLocoMedia, "inlocomedia" },
      { AdNetwork.Kidoz, "kidoz" },
      { AdNetwork.AgeQuestion, "age-question" },
      { AdNetwork.TestNetwork, "test-network" },
      { AdNetwork.WildTangent, "wildtangent" },
      { AdNetwork.FlyMob, "flymob" },
      { AdNetwork.GreedyGame, "greedygame" },
      { AdNetwork.MobFox, "mobfox" },
      { AdNetwork.Ampiri, "ampiri" },
      { AdNetwork.Appnext, "appnext" },
      { AdNetwork.Amazon, "amazon" },
      { AdNetwork.Mediabrix, "mediabrix" },
      { AdNetwork.Fallback, "fallback" },
      { AdNetwork.Epom, "epom"},
      { AdNetwork.Airpush, "airpush" },
      { AdNetwork.LoopMe, "loopme" },
      { AdNetwork.LoopMe2, "loopme2" },
      { AdNetwork.LoopMe3, "loopme3" },
      { AdNetwork.LoopMe4, "loopme4" },
      { AdNetwork.LoopMe5, "loopme5" },
      { AdNetwork.LoopMe6, "loopme6" },
      { AdNetwork.LoopMe7, "loopme7" },
      { AdNetwork.LoopMe8, "loopme8" },
      { AdNetwork.AerServ, "aerserv" },
    };

    public static readonly Str<AdNetwork> str = new Str.LambdaStr<AdNetwork>(n => map[n]);
  }
}
