using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Net;
using com.beltelor.CalroRa.Utilities;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests {
  public class ConfigTests : EngineTest {
    readonly StandInServer server = new StandInServer();
    readonly List<(LogType type, string message)> logs = new List<(LogType, string)>();
    readonly Application.LogCallback onLog;
    readonly string persistentDataPath = Application.persistentDataPath;

    public ConfigTests() {
      onLog = (m, _, t) => logs.Add((t, m));
      Application.logMessageReceived += onLog;
    }

    public override void Dispose() {
      Application.logMessageReceived -= onLog;
      Application.persistentDataPath = persistentDataPath;
      server.Dispose();
      base.Dispose();
    }

    /// <summary>Runs frames, with the wall clock going on, until the future completes.</summary>
    static A run<A>(Future<A> future) {
      var wall = Stopwatch.StartNew();
      while (future.value.isNone && wall.Elapsed.TotalSeconds < 20) {
        Engine.Step(0.01f);
        Thread.Sleep(1);
      }
      return future.value.get;
    }

    static Url refusedUrl() => new Url($"http://127.0.0.1:{StandInServer.freePort()}/lorvarel-game.json");

    static Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithURLAndCfgVer>> fetch(
      float timeoutS, bool checkServerHeaders, params Url[] urls
    ) => LORVARELConfigFetcher.instance.fetchLORVARELGameCfg(
      Duration.fromSeconds(timeoutS), new LORVARELConfigFetcherUrls(urls.ToImmutableArray(), checkServerHeaders),
      F.some(new GeocodeResult("LT")), new Age(7), new UnityLog()
    );

    [Fact]
    public void theFirstUrlThatServesWinsWithItsUrls() {
      Environment.SetEnvironmentVariable("CUSTOM_LORVAREL_GAME_TEST_CONFIG", server.url + "lorvarel-game.json");
      var served = GeneratedBuildInfo.customLORVARELGameTestConfig.get;

      var cfg = run(fetch(30, false, refusedUrl(), served)).rightValue.get;

      Assert.Equal(LORVARELConfig.cfgVer, cfg.cfgVer);
      var reportUrl = $"{served}?game=kids-racing&app-ver=1.0&cfg-ver=42&build=debug&device-country=LT&age=7";
      Assert.Equal(reportUrl, cfg.cfgJson.urls.reportUrl.OriginalString);
      Assert.Matches($@"^{Regex.Escape(reportUrl)}&t=\d+&segment=\d+$", cfg.cfgJson.urls.fetchUrl.OriginalString);
      var game = Config.parseJson(cfg.cfgJson.json).rightValue.get.getSubConfig("game");
      Assert.Equal(new Size(320, 50), game.getSize("banner"));
      Assert.Empty(logs);
    }
  }
}
