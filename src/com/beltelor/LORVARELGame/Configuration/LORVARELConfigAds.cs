using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELGame.Data;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Configuration {
  public partial class LORVARELConfig {
    /// <summary>
    /// Reads the whole config; the per-network sections are there only for the networks it sets up.
    /// </summary>
    public static readonly Config.Parser<LORVARELConfig> parser = Config.objParser(c => new LORVARELConfig(c));

    public readonly bool subVersionIsLatest;
    /// <summary>
    /// ga_whitelist is required, unlike most top-level keys here.
    /// </summary>
    public readonly AnalyticsEventWhitelist analyticsEventWhitelist;
    public readonly Option<GeocodeResult> deviceGeocoding;
    public readonly ForceInitAdNetworks forceInitAdNetworks;
    public readonly BannerCfg.Type bannerType;
    public readonly AdWaterfallControllerConfig waterfallConfig;
    /// <summary>
    /// The order of the networks each ad type tries; a network listed there has that type enabled.
    /// </summary>
    public readonly ImmutableArray<AdNetwork> bannerWaterfall, interstitialWaterfall, incentivizedWaterfall, offerwallNetworks;

    readonly Option<ChartboostCfg> chartboostOpt;
    readonly Option<KidozCfg> kidozOpt;
    readonly Option<RevMobCfg> revmobOpt;
    readonly Option<SuperAwesomeCfg> superAwesomeOpt;
    readonly Option<SupersonicCfg> supersonicOpt;
    readonly Option<FlyMobCfg> flyMobOpt;
    readonly Option<InLocoMediaCfg> inLocoMediaOpt;
    readonly Option<EpomCfg> epomOpt;
    readonly Option<AppNextCfg> appNextOpt;
    readonly Option<AirPushCfg> airPushOpt;
    readonly Option<AerservCfg> aerservOpt;
    readonly ImmutableDictionary<AdNetwork, AdUnitsCfg> adUnitsByNetwork;
    public readonly LoopMeCfgs loopMe;

    /// <summary>
    /// Filled only for networks whose section the config has; for the others the option is empty,
    /// so ask only for networks that are set up.
    /// </summary>
    public ChartboostCfg chartboost => chartboostOpt.get;
    public KidozCfg kidoz => kidozOpt.get;
    public RevMobCfg revmob => revmobOpt.get;
    public SuperAwesomeCfg superAwesome => superAwesomeOpt.get;
    public SupersonicCfg supersonic => supersonicOpt.get;
    public FlyMobCfg flyMob => flyMobOpt.get;
    public InLocoMediaCfg inLocoMedia => inLocoMediaOpt.get;
    public EpomCfg epom => epomOpt.get;
    public AppNextCfg appNext => appNextOpt.get;
    public AirPushCfg airPush => airPushOpt.get;
    public AerservCfg aerserv => aerservOpt.get;
    /// <summary>
    /// The ad unit ids of a network that takes nothing more.
    /// </summary>
    public AdUnitsCfg adUnits(AdNetwork network) => adUnitsByNetwork[network];

    LORVARELConfig(IConfig c) {
      // A missing key means false.
      subVersionIsLatest = c.optGet("sub_version_is_latest", Config.boolParser).getOrElse(false);
      analyticsEventWhitelist = new AnalyticsEventWhitelist(
        c.get("analytics.ga_whitelist", Config.immutableHashSetParser(Config.stringParser))
      );
      // Optional; without a country code, deviceGeocoding stays empty.
      deviceGeocoding = c.optGet("device_geocoding.country_code", Config.stringParser).map(cc => new GeocodeResult(cc));
      var ads = c.getSubConfig("ads");
      // The list keeps the config's order, which is the waterfall order.
      var networks = Config.immutableArrayParser(AdNetwork_.cfgParser);
      // A set, so duplicate networks collapse into one.
      forceInitAdNetworks = new ForceInitAdNetworks(ads.get("force_init", Config.immutableHashSetParser(AdNetwork_.cfgParser)));
      bannerType = ads.get("banner_type", BannerCfg.typeParser);
      // Seconds as floats; for example 1.5 gives a duration of 1.5 s.
      waterfallConfig = new AdWaterfallControllerConfig(
        Duration.fromSeconds(ads.get("reset_min_period_s", Config.floatParser)),
        Duration.fromSeconds(ads.get("fetch_timeout_s", Config.floatParser))
      );
      bannerWaterfall = ads.get("banner", networks);
      interstitialWaterfall = ads.get("interstitial", networks);
      incentivizedWaterfall = ads.get("incentivized", networks);
      offerwallNetworks = ads.get("offerwall", networks);

      var n = ads.getSubConfig("networks");
      // Each section sits under ads.networks, keyed by the network's name; a missing section gives
      // an empty option.
      Option<A> section<A>(AdNetwork network, Fn<IConfig, A> read) => n.optGet(network.name(), Config.objParser(read));
      chartboostOpt = section(AdNetwork.Chartboost, s => new ChartboostCfg(s));
      kidozOpt = section(AdNetwork.Kidoz, s => new KidozCfg(s));
      revmobOpt = section(AdNetwork.RevMob, s => new RevMobCfg(s));
      superAwesomeOpt = section(AdNetwork.SuperAwesome, s => new SuperAwesomeCfg(s));
      supersonicOpt = section(AdNetwork.Supersonic, s => new SupersonicCfg(s));
      flyMobOpt = section(AdNetwork.FlyMob, s => new FlyMobCfg(s));
      inLocoMediaOpt = section(AdNetwork.InLocoMedia, s => new InLocoMediaCfg(s));
      epomOpt = section(AdNetwork.Epom, s => new EpomCfg(s));
      appNextOpt = section(AdNetwork.Appnext, s => new AppNextCfg(s));
      airPushOpt = section(AdNetwork.Airpush, s => new AirPushCfg(s));
      aerservOpt = section(AdNetwork.AerServ, s => new AerservCfg(s));
      // The array's order fixes the slots: LoopMe3 is at index 2, which LoopMeCfgs reads as _3.
      loopMe = new LoopMeCfgs(new[] {
        AdNetwork.LoopMe, AdNetwork.LoopMe2, AdNetwork.LoopMe3, AdNetwork.LoopMe4,
        AdNetwork.LoopMe5, AdNetwork.LoopMe6, AdNetwork.LoopMe7, AdNetwork.LoopMe8
      }.Select(ln => section(ln, s => new LoopMeCfg(s))).ToArray());
      // Only the networks listed in AdUnitsCfg.networks are read. A missing section yields an
      // empty array, so that network has no entry.
      adUnitsByNetwork = AdUnitsCfg.networks
        .SelectMany(an => section(an, s => new AdUnitsCfg(s)).map(u => new[] { (an, u) }).getOrElse(new (AdNetwork, AdUnitsCfg)[0]))
        .ToImmutableDictionary(t => t.Item1, t => t.Item2);
    }

    /// <summary>
    /// The banner type is shared by all networks; a network gets it only when the banner waterfall
    /// lists it.
    /// </summary>
    public Option<BannerCfg.Type> adNetBannerType(AdNetwork network) =>
      bannerWaterfall.Contains(network) ? F.some(bannerType) : Option<BannerCfg.Type>.None;
    public bool adNetInterstitialsEnabled(AdNetwork network) => interstitialWaterfall.Contains(network);
    public bool adNetIncentivizedEnabled(AdNetwork network) => incentivizedWaterfall.Contains(network);
    public bool adNetOfferwallEnabled(AdNetwork network) => offerwallNetworks.Contains(network);
  }

  public class AnalyticsEventWhitelist {
    public readonly ImmutableHashSet<string> gaWhitelist;
    public AnalyticsEventWhitelist(ImmutableHashSet<string> gaWhitelist) { this.gaWhitelist = gaWhitelist; }
  }

  public class ForceInitAdNetworks {
    /// <summary>
    /// Set up at start even with every format off.
    /// </summary>
    public readonly ImmutableHashSet<AdNetwork> networks;
    public ForceInitAdNetworks(ImmutableHashSet<AdNetwork> networks) { this.networks = networks; }
  }

  public static class BannerCfg {
    public enum Type : byte { Bottom, Top }

    /// <summary>
    /// An exact lowercase match; any other string, such as "Top", fails the parse.
    /// </summary>
    public static readonly Config.Parser<Type> typeParser = Config.stringParser.flatMap((_, s) =>
      s == "bottom" ? F.some(Type.Bottom) : s == "top" ? F.some(Type.Top) : Option<Type>.None
    );
  }

  /// <summary>
  /// Whether the offerwall pays more than the banner it would take the place of.
  /// </summary>
  public struct OfferwallMoreExpensiveThanBanner {
    public readonly bool value;
    public OfferwallMoreExpensiveThanBanner(bool value) { this.value = value; }
    public override string ToString() => $"{nameof(OfferwallMoreExpensiveThanBanner)}({value})";
  }

  static class CfgRead {
    /// <summary>
    /// A missing key means false.
    /// </summary>
    public static OfferwallMoreExpensiveThanBanner moreExpensive(IConfig c) =>
      new OfferwallMoreExpensiveThanBanner(c.optGet("offerwall_more_expensive_than_banner", Config.boolParser).getOrElse(false));
    /// <summary>
    /// Enum.Parse is case-sensitive and throws ArgumentException on an unknown name. It also
    /// accepts a numeric string, even one that names no member.
    /// </summary>
    public static A enumValue<A>(IConfig c, string key) where A : struct => Enum.Parse<A>(c.getString(key));
    public static Rect rect(IConfig c, string key) {
      // Exactly four floats are read, as x, y, width and height. Fewer make the indexer throw; any
      // beyond four are ignored.
      var r = c.get(key, Config.immutableArrayParser(Config.floatParser));
      return new Rect(r[0], r[1], r[2], r[3]);
    }
  }

  public class ChartboostCfg {
    public readonly string appId, appSignature;
    public readonly OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner;
    public ChartboostCfg(IConfig c) {
      appId = c.getString("app_id");
      appSignature = c.getString("app_signature");
      moreExpensiveThanBanner = CfgRead.moreExpensive(c);
    }
  }

  public class KidozCfg {
    public readonly string publisherID, securityToken;
    public readonly SdkButton sdkButton;
    public readonly OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner;
    public KidozCfg(IConfig c) {
      publisherID = c.getString("publisher_id");
      securityToken = c.getString("security_token");
      sdkButton = new SdkButton(
        CfgRead.enumValue<KidozSDK.Kidoz.PANEL_TYPE>(c, "panel_type"),
        CfgRead.enumValue<KidozSDK.Kidoz.HANDLE_POSITION>(c, "handle_position")
      );
      moreExpensiveThanBanner = CfgRead.moreExpensive(c);
    }

    /// <summary>
    /// Where the SDK's own offerwall panel sits.
    /// </summary>
    public struct SdkButton {
      public readonly KidozSDK.Kidoz.PANEL_TYPE panelType;
      public readonly KidozSDK.Kidoz.HANDLE_POSITION handlePosition;
      public SdkButton(KidozSDK.Kidoz.PANEL_TYPE panelType, KidozSDK.Kidoz.HANDLE_POSITION handlePosition) {
        this.panelType = panelType;
        this.handlePosition = handlePosition;
      }
    }
  }

  public class RevMobCfg {
    public readonly string appId;
    public readonly Rect bottomBannerRect, topBannerRect;
    public readonly bool reloadBannerOnHide;
    public RevMobCfg(IConfig c) {
      appId = c.getString("app_id");
      bottomBannerRect = CfgRead.rect(c, "bottom_banner_rect");
      topBannerRect = CfgRead.rect(c, "top_banner_rect");
      // Required, with no default.
      reloadBannerOnHide = c.getBool("reload_banner_on_hide");
    }
  }

  public class SuperAwesomeCfg {
    /// <summary>
    /// Member names are matched against the config's "size" strings and passed on to the SDK, so
    /// renaming one breaks both; for example, the config must say "LEADER_320_50".
    /// </summary>
    public enum BannerSize : byte { LEADER_320_50, LEADER_300_50, MPU_300_250, LEADER_728_90 }
    public enum BannerColor : byte { GRAY, TRANSPARENT }

    /// <summary>
    /// Placement id and size of each banner.
    /// </summary>
    public readonly ImmutableArray<Tpl<int, BannerSize>> banners;
    public readonly int interstitialId, videoId;
    public readonly bool isParentalGateEnabled;
    public SuperAwesomeCfg(IConfig c) {
      // Each banner needs an integer id and a size, kept in config order.
      banners = c.get("banners", Config.immutableArrayParser(Config.objParser(b =>
        F.t(b.getInt("id"), CfgRead.enumValue<BannerSize>(b, "size"))
      )));
      interstitialId = c.getInt("interstitial_id");
      videoId = c.getInt("video_id");
      isParentalGateEnabled = c.getBool("parental_gate");
    }
  }

  public class SupersonicCfg {
    public readonly string appKey, incentivizedName, videoName;
    public SupersonicCfg(IConfig c) {
      appKey = c.getString("app_key");
      incentivizedName = c.getString("incentivized_name");
      videoName = c.getString("video_name");
    }
  }

  public class FlyMobCfg {
    public readonly bool doNotTrack, coppa;
    public readonly int interstitialZoneId;
    public FlyMobCfg(IConfig c) {
      doNotTrack = c.getBool("do_not_track");
      coppa = c.getBool("coppa");
      interstitialZoneId = c.getInt("interstitial_zone_id");
    }
  }

  public class InLocoMediaCfg {
    public readonly string appId;
    public InLocoMediaCfg(IConfig c) { appId = c.getString("app_id"); }
  }

  public class EpomCfg {
    public readonly string bannerPlacementKey, interstitialPlacementKey, adServerUrl;
    public readonly int bannerRefreshIntervalInSeconds;
    public readonly bool isChildrenDirected, isFamilyDirected;
    public EpomCfg(IConfig c) {
      bannerPlacementKey = c.getString("banner_placement_key");
      interstitialPlacementKey = c.getString("interstitial_placement_key");
      adServerUrl = c.getString("ad_server_url");
      // In seconds.
      bannerRefreshIntervalInSeconds = c.getInt("banner_refresh_interval_s");
      isChildrenDirected = c.getBool("children_directed");
      isFamilyDirected = c.getBool("family_directed");
    }
  }

  public class LoopMeCfg {
    public readonly string bannerAppKey, interstitialAppKey, rewardedAppKey;
    public LoopMeCfg(IConfig c) {
      bannerAppKey = c.getString("banner_app_key");
      interstitialAppKey = c.getString("interstitial_app_key");
      rewardedAppKey = c.getString("rewarded_app_key");
    }
  }

  /// <summary>
  /// The eight LoopMe slots, each its own network with its own section.
  /// </summary>
  public class LoopMeCfgs {
    /// <summary>
    /// Index N-1 holds the section of the Nth LoopMe network; an empty slot means that network has
    /// no section.
    /// </summary>
    readonly Option<LoopMeCfg>[] slots;
    public LoopMeCfgs(Option<LoopMeCfg>[] slots) { this.slots = slots; }
    public LoopMeCfg _1 => slots[0].get;
    public LoopMeCfg _2 => slots[1].get;
    public LoopMeCfg _3 => slots[2].get;
    public LoopMeCfg _4 => slots[3].get;
    public LoopMeCfg _5 => slots[4].get;
    public LoopMeCfg _6 => slots[5].get;
    public LoopMeCfg _7 => slots[6].get;
    public LoopMeCfg _8 => slots[7].get;
  }

  public class AppNextCfg {
    public readonly string bannerId, interstitialId, incentivizedId;
    public AppNextCfg(IConfig c) {
      bannerId = c.getString("banner_id");
      interstitialId = c.getString("interstitial_id");
      incentivizedId = c.getString("incentivized_id");
    }
  }

  public class AirPushCfg {
    public readonly int appId;
    public readonly string apiKey;
    public AirPushCfg(IConfig c) {
      appId = c.getInt("app_id");
      apiKey = c.getString("api_key");
    }
  }

  public class AerservCfg {
    public readonly string bannerPlacementId, interstitialPlacementId, rewardedPlacementId;
    public AerservCfg(IConfig c) {
      bannerPlacementId = c.getString("banner_placement_id");
      interstitialPlacementId = c.getString("interstitial_placement_id");
      rewardedPlacementId = c.getString("rewarded_placement_id");
    }
  }

  /// <summary>
  /// The ad unit id of each format a network without further settings has.
  /// </summary>
  public class AdUnitsCfg {
    /// <summary>
    /// Only these networks get their ad units read, so adding one here is what makes adUnits work
    /// for it.
    /// </summary>
    public static readonly ImmutableArray<AdNetwork> networks = ImmutableArray.Create(
      AdNetwork.AdMob, AdNetwork.AdBuddiz, AdNetwork.Amazon, AdNetwork.AdColony,
      AdNetwork.UnityAds, AdNetwork.InMobi, AdNetwork.Inneractive, AdNetwork.MoPub, AdNetwork.Smaato,
      AdNetwork.SmaatoVideo, AdNetwork.MobFox, AdNetwork.Mediabrix
    );

    /// <summary>
    /// Each format is optional; a missing key leaves it empty.
    /// </summary>
    public readonly Option<string> banner, interstitial, rewarded;
    public AdUnitsCfg(IConfig c) {
      banner = c.optGet("banner", Config.stringParser);
      interstitial = c.optGet("interstitial", Config.stringParser);
      rewarded = c.optGet("rewarded", Config.stringParser);
    }
  }
}
