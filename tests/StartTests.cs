using System;
using System.Collections;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Code.Init;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Utilities;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  public class StartTests : EngineTest {
    static GameObject find(GameObject root, string name) =>
      root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    static string text(GameObject root, string name) => find(root, name).GetComponent<Text>().text;
    static void click(GameObject root, string name) =>
      ExecuteEvents.Execute(find(root, name), new PointerEventData(null), ExecuteEvents.pointerClickHandler);

    [Fact]
    public void thePlayerShowsTheConsentGateAndTakesClicks() {
      var output = new StringWriter();
      using (var server = new StandInServer())
        Player.Program.run(server, new StringReader("screen\nclick Privacy Policy\nclick Terms of Service\nclick Continue\nscreen\n"), output);
      var lines = output.ToString().Split('\n').Select(l => l.TrimEnd()).ToArray();
      Assert.Contains("text Game Name: Kids Racing", lines);
      Assert.Contains("[url] " + ConsentGate.PRIVACY_POLICY_LINK, lines);
      Assert.Contains("[url] " + ConsentGate.TERMS_OF_USE_LINK, lines);
      Assert.Contains("text Year: ----", lines);
    }

    [Fact]
    public void theConsentGateFiresOnEveryContinue() {
      var gate = Player.Scenes.consentGate(null);
      var clicks = 0;
      new ConsentGate.Init(gate.GetComponent<ConsentGate>()).continueClicked.subscribe(_ => clicks++);
      click(gate, "Continue");
      click(gate, "Continue");
      Assert.Equal(2, clicks);
    }

    [Fact]
    public void theAgeGateWrapsPulsesWhatIsMissingAndCompletesWithDateAndGender() {
      var gate = Player.Scenes.ageGate(null);
      var init = new AgeGate.Init(gate.GetComponent<AgeGate>(), F.none<DateTime>());
      Assert.Equal(("2000", "----", "2001"), (text(gate, "Year Above"), text(gate, "Year"), text(gate, "Year Below")));

      click(gate, "OK");
      frames(3);
      Assert.True(find(gate, "Left").transform.localScale.x > 1);
      Assert.True(find(gate, "Boy Inactive").transform.localScale.x > 1);
      Assert.True(init.dateAndGenderSelected.value.isNone);

      for (var i = 0; i < 102; i++) click(gate, "Left");
      Assert.Equal(DateTime.Now.Year.ToString(), text(gate, "Year"));
      ExecuteEvents.Execute(find(gate, "Years"), new PointerEventData(null) { delta = new Vector2(0, -85) }, ExecuteEvents.dragHandler);
      Assert.Equal("1901", text(gate, "Year"));

      click(gate, "Girl");
      Assert.True(find(gate, "OK Active").activeSelf);
      click(gate, "OK");
      Assert.Equal(F.some(F.t(new DateTime(1901, 12, 31), Gender.Girl)), init.dateAndGenderSelected.value);
    }

    [Fact]
    public void aBirthYearAfterTheBlankEntryIsShownWhereItIs() {
      var gate = Player.Scenes.ageGate(null);
      new AgeGate.Init(gate.GetComponent<AgeGate>(), F.some(new DateTime(2005, 3, 1)));
      Assert.Equal(("2004", "2005", "2006"), (text(gate, "Year Above"), text(gate, "Year"), text(gate, "Year Below")));
    }

    class Reports : LORVARELAnalytics {
      public readonly System.Collections.Generic.List<IAnalyticsEvent> events = new System.Collections.Generic.List<IAnalyticsEvent>();
      public LORVARELAnalyticsReport report(IAnalyticsEvent data) { events.Add(data); return default; }
    }

    [Fact]
    public void aConfigFetchTimingOutStillStartsOnTheDefaults() {
      Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      var silent = new TcpListener(IPAddress.Loopback, 0);
      silent.Start();
      try {
        var url = new LORVARELConfigFetcherUrls(ImmutableArray.Create(
          new Url($"http://127.0.0.1:{((IPEndPoint) silent.LocalEndpoint).Port}/game.json")), false);
        var analytics = new Reports();
        var log = new UnityLog();
        var stage = LORVARELGameLoader.startFetchConfigs(
          Duration.fromSeconds(1), F.none<GeocodeResult>(), new Age(7),
          new ImmediateConfigsData<ImmediateConfigData>(
            F.some(new ImmediateConfigData("game-common", url, new CfgVer("game-common-1"))),
            F.some(new ImmediateConfigData("game", url, new CfgVer("fkrs-4")))
          ), url, F.none<LORVARELConfigFetcherUrls>(), analytics, log
        );
        var waited = false;
        IEnumerator wait() {
          yield return stage.waitForImmediateCfgEnumerator(
            Duration.fromSeconds(0), cached => Duration.fromSeconds(cached ? 0.1f : 0.5f), analytics, log);
          waited = true;
        }
        ASync.StartCoroutine(wait());
        Engine.Run(0.4f);
        Assert.False(waited);
        Engine.Run(0.2f);
        Assert.True(waited);

        var fkrsDefault = DefaultGameConfigs.fkrs(F.none<float>(), F.none<ImmutableArray<uint>>());
        var result = stage.parseConfigs(
          "no-ads", Config.configPathedParser("game", GameConfigCommon.parser), DefaultGameConfigs.common,
          Config.configPathedParser("game", FKRsGameConfig.parser), fkrsDefault,
          "com.example.game", analytics, log, F.none<com.beltelor.LORVARELGame.FallbackAds.FallbackAdsCfg>(), new Timing(_ => { })
        );
        Assert.Same(DefaultGameConfigs.common, result.immediateConfigs.gameCommon);
        Assert.Same(fkrsDefault, result.immediateConfigs.game);
        Assert.Equal(2, analytics.events.OfType<AE_Loader_Config>().Count(e => e.kind == AE_Loader_Config.Kind.InitFromDefaults));
      }
      finally { silent.Stop(); }
    }

    [Fact]
    public void theFlavorComesFromTheSettingAndIsFkrsWhenUnset() {
      try {
        Environment.SetEnvironmentVariable("GAME_FLAVOR", "NonFkrs");
        Assert.Equal(GameFlavor.NonFkrs, FKRsGeneratedBuildInfo.flavor);
        Environment.SetEnvironmentVariable("GAME_FLAVOR", null);
        Assert.Equal(GameFlavor.Fkrs, FKRsGeneratedBuildInfo.flavor);
      }
      finally { Environment.SetEnvironmentVariable("GAME_FLAVOR", null); }
    }
  }
}
