using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json.Nodes;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.FallbackAds;
using Sdk;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests {
  public class AdsTests : EngineTest {
    readonly Reports analytics = new Reports();
    /// <summary>
    /// Gives the (network, state) pairs of every fetch report for one ad type, in the order they
    /// were reported.
    /// </summary>
    IEnumerable<(AdNetwork, AdFetchReportState)> fetches(AdType type) =>
      analytics.events.OfType<AE_LORVARELAds_AdFetch>().Where(e => e.type == type).Select(e => (e.network, e.state));

    public AdsTests() {
      Application.platform = RuntimePlatform.Android;
      // AdSdk state is static, so each test clears the networks forced to give no fill and sets
      // shows to last one second.
      AdSdk.noFill.Clear();
      AdSdk.showSeconds = 1;
    }

    /// <summary>
    /// The served config, with the ads part edited.
    /// </summary>
    static LORVARELConfig config(Action<JsonObject> editAds = null) {
      // The config served to the game is read from the test output folder, so these tests follow
      // whatever it currently lists.
      var json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Server", "configs", "lorvarel-game.json")));
      // Edits apply only to the "ads" object, before parsing, so every other section stays as
      // served.
      editAds?.Invoke(json["ads"].AsObject());
      return Config.parseJson(json.ToJsonString()).rightValue.get.eitherAs(LORVARELConfig.parser).rightValue.get;
    }

    static JsonArray names(params string[] networks) => new JsonArray(networks.Select(n => (JsonNode) n).ToArray());

    LORVARELAds ads(LORVARELConfig cfg, Option<FallbackAdsCfg> fallback = default) =>
      new LORVARELAds(cfg, analytics, new AdTargetingData(), new UnityLog(), _ => { }, fallback);

    [Fact]
    public void theServedConfigSetsUpItsNetworksEachForTheFormatsItListsThemIn() {
      var a = ads(config());
      var byNetwork = a.providers.ToDictionary(p => p.network);
      // The order counts as well as the members, so reordering providers breaks this test.
      Assert.Equal(
        new[] { AdNetwork.TestNetwork, AdNetwork.AppLovin, AdNetwork.Chartboost, AdNetwork.Supersonic, AdNetwork.Kidoz, AdNetwork.SuperAwesome, AdNetwork.AerServ },
        a.providers.Select(p => p.network)
      );
      var kidoz = byNetwork[AdNetwork.Kidoz];
      Assert.True(kidoz.bannerFns.isSome && kidoz.interstitialFns.isSome && kidoz.rewardedFns.isSome && kidoz.offerwall.isSome);
      Assert.True(byNetwork[AdNetwork.AerServ].interstitialFns.isNone);
      Assert.False(a.suicided);
      Assert.Contains(analytics.events.OfType<AE_LORVARELAds_AdNetworkInit>(), e => e.network == AdNetwork.Kidoz && e.status);
    }

    [Fact]
    public void everyAdapterFetchesAndShowsOnItsSdk() {
      var all = AdNetworkProvider.factories.Select(f => f.adNetwork).ToArray();
      AdNetworkProvider.devForceInitAdNetworks.value = all.ToImmutableHashSet();
      var cfg = config(a => {
        // Gives settings for networks the served config has no entry for, so their factories can
        // build.
        var networks = a["networks"].AsObject();
        networks["revmob"] = JsonNode.Parse(@"{""app_id"": ""rm"", ""bottom_banner_rect"": [0, 0, 320, 50], ""top_banner_rect"": [0, 430, 320, 50], ""reload_banner_on_hide"": false}");
        networks["flymob"] = JsonNode.Parse(@"{""do_not_track"": true, ""coppa"": true, ""interstitial_zone_id"": 7}");
        networks["inlocomedia"] = JsonNode.Parse(@"{""app_id"": ""ilm""}");
        networks["epom"] = JsonNode.Parse(@"{""banner_placement_key"": ""eb"", ""interstitial_placement_key"": ""ei"", ""ad_server_url"": ""http://ads.test"", ""banner_refresh_interval_s"": 30, ""children_directed"": true, ""family_directed"": true}");
        networks["appnext"] = JsonNode.Parse(@"{""banner_id"": ""anb"", ""interstitial_id"": ""ani"", ""incentivized_id"": ""anr""}");
        networks["airpush"] = JsonNode.Parse(@"{""app_id"": 1, ""api_key"": ""ap""}");
        foreach (var lm in new[] { "loopme", "loopme2", "loopme3", "loopme4", "loopme5", "loopme6", "loopme7", "loopme8" })
          networks[lm] = JsonNode.Parse($@"{{""banner_app_key"": ""{lm}b"", ""interstitial_app_key"": ""{lm}i"", ""rewarded_app_key"": ""{lm}r""}}");
        // Every network in AdUnitsCfg.networks gets the same unit names for all three formats.
        foreach (var n in AdUnitsCfg.networks)
          networks[n.name()] = JsonNode.Parse(@"{""banner"": ""b"", ""interstitial"": ""i"", ""rewarded"": ""r""}");
      });
      var a = ads(cfg);
      Assert.Equal(all.Length, a.providers.Count);
      var failed = new List<string>();
      foreach (var p in a.providers) {
        void check<A>(string format, Option<AdWaterfallInit<A>> init, Act<A> show) {
          foreach (var i in init) {
            var got = Option<A>.None;
            // The subscription is made before startFetch so that a GotAd sent during the fetch is
            // not lost.
            i.adStatusChanged.subscribe(s => { if (s is AdStatus<A>.GotAd g) got = F.some(g.value); });
            i.startFetch();
            frames(3);
            // Failures are collected rather than asserted, so one run lists every broken network
            // and format.
            if (got.isNone) { failed.Add($"{p.network} {format} fetch"); continue; }
            show(got.get);
            // Lets the show run through before the next format of the same provider starts.
            frames(80);
          }
        }
        check<BannerShowHideFns>("banner", p.bannerFns.map(f => f.get.init), fns => fns.show());
        check<ShowInterstitialFn>("interstitial", p.interstitialFns.map(f => f.get.init), fn => fn(_ => { }));
        check<ShowRewardedFn>("rewarded", p.rewardedFns.map(f => f.get.init), fn => {
          var watched = fn();
          frames(80);
          // A rewarded show counts only if its result holds true after the 80 frames.
          if (!watched.value.exists(w => w)) failed.Add($"{p.network} rewarded not watched");
        });
      }
      Assert.Empty(failed);
    }

    static LORVARELConfig onlyIn(string format, params string[] networks) => config(a => {
      // Empties all four format lists, then names networks only in the one format under test.
      foreach (var f in new[] { "banner", "interstitial", "incentivized", "offerwall" }) a[f] = names();
      a[format] = names(networks);
      a["networks"]["airpush"] = JsonNode.Parse(@"{""app_id"": 1, ""api_key"": ""ap""}");
    });

    [Fact]
    public void aProviderIsMadeOnlyForAnEnabledFormatItsFactorySupports() {
      var cfg = config(a => {
        a["banner"] = names("airpush");
        a["interstitial"] = names("airpush");
        a["incentivized"] = names();
        a["offerwall"] = names();
        a["networks"]["airpush"] = JsonNode.Parse(@"{""app_id"": 1, ""api_key"": ""ap""}");
      });
      var airpush = Assert.Single(ads(cfg).providers);
      Assert.Equal(AdNetwork.Airpush, airpush.network);
      Assert.True(airpush.bannerFns.isNone);
      Assert.True(airpush.interstitialFns.isSome);
      // With no network in any format, LORVARELAds gives up.
      Assert.True(ads(onlyIn("offerwall")).suicided);
    }

    [Fact]
    public void aNetworkForcedOnTheDeviceGetsEveryFormatWhileOneForcedByConfigGetsNone() {
      var cfg = config(a => {
        foreach (var f in new[] { "banner", "interstitial", "incentivized", "offerwall" }) a[f] = names();
        // Chartboost is forced by config with every format list empty, while Kidoz is forced on
        // the device by the static set below.
        a["force_init"] = names("chartboost");
      });
      AdNetworkProvider.devForceInitAdNetworks.value = ImmutableHashSet.Create(AdNetwork.Kidoz);
      var providers = ads(cfg).providers.ToDictionary(p => p.network);
      var kidoz = providers[AdNetwork.Kidoz];
      Assert.True(kidoz.bannerFns.isSome && kidoz.interstitialFns.isSome && kidoz.rewardedFns.isSome && kidoz.offerwall.isSome);
      var chartboost = providers[AdNetwork.Chartboost];
      Assert.True(chartboost.interstitialFns.isNone && chartboost.rewardedFns.isNone);
    }

    [Fact]
    public void theWaterfallFallsThroughANoFillToTheNextNetworkAndReportsEachFetch() {
      // Kidoz returns no fill, so the waterfall has to move on to the test network within the five
      // frames.
      AdSdk.noFill.Add("kidoz");
      var a = ads(onlyIn("interstitial", "kidoz", "test-network"));
      frames(5);
      Assert.Equal(new[] {
        (AdNetwork.Kidoz, AdFetchReportState.Start), (AdNetwork.Kidoz, AdFetchReportState.NoFill),
        (AdNetwork.TestNetwork, AdFetchReportState.Start), (AdNetwork.TestNetwork, AdFetchReportState.Done)
      }, fetches(AdType.Interstitial));
      var events = new List<AdEvent>();
      Assert.True(a.showInterstitial(events.Add));
      // Game sound and UI input stay off while the interstitial is up. The one-second show closes
      // within Run(1.1f).
      Assert.True(a.signals.disableGameSound.value && a.signals.disableUiInput.value);
      Engine.Run(1.1f);
      Assert.Equal(new[] { AdEvent.Shown, AdEvent.Closed }, events);
      Assert.False(a.signals.disableGameSound.value);
    }

    [Fact]
    public void kidozCountsARewardedShowItsSdkRefusesAsNotWatched() {
      var init = ads(onlyIn("incentivized", "kidoz")).providers.Single().rewardedFns.get.get.init;
      var show = Option<ShowRewardedFn>.None;
      init.adStatusChanged.subscribe(s => { if (s is AdStatus<ShowRewardedFn>.GotAd g) show = F.some(g.value); });
      init.startFetch();
      frames(3);
      // The first show is watched after a full second. The same function called a second time
      // gives false after one frame.
      var watched = show.get();
      Engine.Run(1.1f);
      Assert.Equal(F.some(true), watched.value);
      var refused = show.get();
      frames(1);
      Assert.Equal(F.some(false), refused.value);
    }

    [Fact]
    public void waterfallDebugStatesWithEqualEntriesHashAlike() {
      DebugState<int> state() => new DebugState<int>(true, ImmutableList.Create(
        F.t(AdNetwork.Kidoz, AdWaterfallState.Ongoing.asLeft<AdWaterfallState, IAdNetworkState<int>>(), HasAd.HasAd)));
      // Two separately built states with equal entries must be equal and hash alike, so the set
      // keeps one.
      Assert.Single(new HashSet<DebugState<int>> { state(), state() });
    }

    [Fact]
    public void chartboostMutesTheGameWhileItsInterstitialIsDisplayed() {
      var a = ads(onlyIn("interstitial", "chartboost"));
      frames(3);
      Assert.True(a.showInterstitial(_ => { }));
      Assert.True(a.signals.disableGameSound.value);
      Engine.Run(1.1f);
      Assert.False(a.signals.disableGameSound.value);
    }

    [Fact]
    public void theFallbackInterstitialShowsWhenNoNetworkHasAnAd() {
      GameObject child(GameObject parent, string name) {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
      }
      var prefab = Engine.NewPrefab("FallbackAds");
      var canvas = child(prefab, "canvas").AddComponent<Canvas>();
      var background = child(canvas.gameObject, "background").AddComponent<Image>();
      var image = child(background.gameObject, "image").AddComponent<RawImage>();
      add<FallbackAdsController>(prefab, ("interstitialCanvas", canvas), ("imageToDisplay", image),
        ("interstitialBackground", background),
        ("exitButton", child(background.gameObject, "exit").AddComponent<UIClickForwarder>()),
        ("downloadGameButton", child(background.gameObject, "download").AddComponent<UIClickForwarder>()));
      // The prefab is found under the name tryLoadController asks Resources for.
      Resources.register("FallbackAdsController", () => prefab);
      // With the test network unable to fill, only the fallback can show an interstitial.
      TestAdNet.fill.value = false;
      var controller = FallbackAdsModule.tryLoadController(analytics).get;
      var a = ads(onlyIn("interstitial", "test-network"), F.some(new FallbackAdsCfg(() => controller.interstitialFn)));
      frames(3);

      var events = new List<AdEvent>();
      Assert.True(a.showInterstitial(events.Add));
      frames(3);
      Assert.Equal(new[] { AdEvent.Shown }, events);
      Assert.True(controller.isDisplaying);
      var shown = (RawImage) get(Object.FindObjectsOfType<FallbackAdsController>().Single(), "imageToDisplay");
      Assert.Equal(1024, shown.texture.width);
      Assert.Contains(analytics.events.OfType<AE_LORVARELAds_FallbackInterstitial>(),
        e => e.kind == AE_LORVARELAds_FallbackInterstitial.Kind.Shown);
    }

    [Fact]
    public void aNetworkNameTheGameDoesNotKnowIsRefused() {
      var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Server", "configs", "lorvarel-game.json"))
        .Replace(@"""chartboost"", ""kidoz"", ""supersonic""", @"""chartbost"", ""kidoz"", ""supersonic""");
      var error = Config.parseJson(json).rightValue.get.eitherAs(LORVARELConfig.parser).leftValue.get;
      Assert.Equal("ads.interstitial[0]", error.path);
      // Network names are case-sensitive, so "Chartboost" is refused.
      Assert.True(AdNetwork_.cfgParser("n", System.Text.Json.JsonDocument.Parse(@"""Chartboost""").RootElement).isLeft);
    }
  }
}
