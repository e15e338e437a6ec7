using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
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
    /// <summary>
    /// Saved so Dispose can restore it after a test points it at a temp directory.
    /// </summary>
    readonly string persistentDataPath = Application.persistentDataPath;

    public ConfigTests() {
      onLog = (m, _, t) => logs.Add((t, m));
      Application.logMessageReceived += onLog;
    }

    public override void Dispose() {
      // The log event is static, so the handler must be removed or later tests would keep filling
      // this list.
      Application.logMessageReceived -= onLog;
      Application.persistentDataPath = persistentDataPath;
      server.Dispose();
      base.Dispose();
    }

    /// <summary>
    /// A free port with no listener, so the connection is refused.
    /// </summary>
    static Url refusedUrl() => new Url($"http://127.0.0.1:{StandInServer.freePort()}/lorvarel-game.json");

    /// <summary>
    /// The geocode "LT" and age 7 passed here end up in the query of the report URL.
    /// </summary>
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

      // The refused first URL is skipped; the served second one wins.
      var cfg = run(fetch(30, false, refusedUrl(), served)).rightValue.get;

      Assert.Equal(LORVARELConfig.cfgVer, cfg.cfgVer);
      // The query names the game, app version, config version, build, device country and age. The
      // fetch URL adds a timestamp and a segment number.
      var reportUrl = $"{served}?game=kids-racing&app-ver=1.0&cfg-ver=42&build=debug&device-country=LT&age=7";
      Assert.Equal(reportUrl, cfg.cfgJson.urls.reportUrl.OriginalString);
      Assert.Matches($@"^{Regex.Escape(reportUrl)}&t=\d+&segment=\d+$", cfg.cfgJson.urls.fetchUrl.OriginalString);
      var game = Config.parseJson(cfg.cfgJson.json).rightValue.get.getSubConfig("game");
      Assert.Equal(new Size(320, 50), game.getSize("banner"));
      // A failure on an earlier URL is not logged when a later URL succeeds.
      Assert.Empty(logs);
    }
  
    [Fact]
    public void whenEveryUrlFailsEachErrorIsKeptWithItsUrlsAndLoggedAtItsLevel() {
      var refused = refusedUrl();
      var missing = new Url(server.url + "missing.json");
      var served = new Url(server.url + "lorvarel-game.json");

      var errors = run(fetch(30, true, refused, missing, served)).leftValue.get.errors;

      // Errors are kept in URL order, each with the report URL of the URL that failed.
      Assert.Equal(new[] { refused, missing, served }.Select(u => u.url),
        errors.Select(e => e._2.reportUrl.GetLeftPart(UriPartial.Path)));
      Assert.IsType<ConfigWWWError>(errors[0]._1);
      Assert.StartsWith("404", ((ConfigWWWError) errors[1]._1).error);
      Assert.IsType<ConfigServerHeaderError>(errors[2]._1);
      // The refusal and the 404 are warnings; only the header error is logged as an error.
      Assert.Equal(new[] { LogType.Warning, LogType.Warning, LogType.Error }, logs.Select(l => l.type));
      Assert.Contains($"While fetching {errors[2]._2.reportUrl}", logs[2].message);
    }

    [Fact]
    public void aFetchWithoutAnswerTimesOutAndTheNoOpFetcherNeverCompletes() {
      // Port 0 lets the system pick a free port. The listener accepts connections but never
      // answers.
      var silent = new TcpListener(IPAddress.Loopback, 0);
      silent.Start();
      try {
        var url = new Url($"http://127.0.0.1:{((IPEndPoint) silent.LocalEndpoint).Port}/lorvarel-game.json");
        var noOp = LORVARELConfigFetcherNoOp.instance.fetchLORVARELGameCfg(
          Duration.fromSeconds(0.5f), new LORVARELConfigFetcherUrls(ImmutableArray.Create(url), false),
          F.none<GeocodeResult>(), new Age(7), new UnityLog()
        );

        var result = fetch(0.5f, false, url);
        // At 0.4 s of a 0.5 s timeout the fetch must still be pending.
        Engine.Run(0.4f);
        Assert.True(result.value.isNone);

        Assert.IsType<ConfigTimeoutError>(run(result).leftValue.get.errors.Single()._1);
        // The no-op fetcher never completes, even past its timeout.
        Assert.True(noOp.value.isNone);
      }
      finally { silent.Stop(); }
    }

    [Fact]
    public void applyParsesTheJsonAndEachFailureCarriesTheUrls() {
      var urls = new ConfigFetcher.Urls(new Uri("http://cfg.test/a?x=1"), new Uri("http://cfg.test/a"));
      var scopes = new List<string>();
      var timing = new Timing(d => scopes.Add(d.scope));
      var parser = Config.configPathedParser("game.mode", Config.stringParser);
      Either<ApplyError, string> apply(string json) =>
        LORVARELConfigCreator.apply(new ConfigJsonWithURL(json, urls), parser, timing);

      Assert.Equal("race", apply(@"{""game"": {""mode"": ""race""}}").rightValue.get);
      // Parsing is timed in two scopes, in this order.
      Assert.Equal(new[] { "json_to_IConfig", "IConfig_to_A" }, scopes);

      // Broken JSON and a wrong value type give different error types, and both keep the URLs they
      // came from.
      var malformed = Assert.IsType<ConfigApplyError>(apply(@"{""game"": ").leftValue.get);
      Assert.Equal(urls, malformed.urls);

      var wrongType = Assert.IsType<ApplyInitError>(apply(@"{""game"": {""mode"": 3}}").leftValue.get);
      Assert.Equal(urls, wrongType.urls);
      Assert.Equal("game.mode", wrongType.error.error.path);
    }

    [Fact]
    public void cachedConfigIsWrittenAndReadBackUnderItsFileName() {
      // A fresh temp directory per run, so no cache file is left over from another run.
      Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      var ops = LORVARELConfigsWithURLAndCfgVerCacheOps.instance;
      // The file name is the version, then the sub-version when one is given, then the game name.
      Assert.Equal("3_2_kids-racing_.json", ops.cacheFileNameFor(new CfgVer("3"), F.some(new CfgSubVer(2))));
      var name = ops.cacheFileNameFor(new CfgVer("3"), F.none<CfgSubVer>());
      Assert.Equal("3_kids-racing_.json", name);
      // The non-ASCII text and the escaped query check that a round trip keeps both unchanged.
      var cfg = new ConfigJsonWithURLAndCfgVer(new ConfigJsonWithURL(@"{""a"": ""\u00e9""}", new ConfigFetcher.Urls(
        new Uri("http://cfg.test/c.json?t=1&q=a%20b"), new Uri("http://cfg.test/c.json")
      )), new CfgVer("3"));
      Assert.True(ops.read(name).isNone);

      ops.write(name, cfg);
      Assert.Equal(F.some(cfg), ops.read(name));

      // A corrupt file reads back as none.
      File.WriteAllBytes(LORVARELConfigsWithURLAndCfgVerCacheOps.path(name), new byte[] { 200 });
      Assert.True(ops.read(name).isNone);
    }
  }
}
