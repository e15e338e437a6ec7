using System;
using System.Linq;
using System.Text.Json;
using System.Threading;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Logger.Reporting;
using Server;
using UnityEngine;
using Xunit;
using static com.beltelor.CalroRa.Logger.Reporting.SentryAPI;

namespace Game.Tests {
  public class ErrorReportingTests : EngineTest {
    readonly StandInServer server = new StandInServer();
    /// <summary>
    /// Cleared in Dispose so the handler registered to Unity stops posting once the test ends; the
    /// registration itself stays.
    /// </summary>
    bool reporting = true;

    public override void Dispose() {
      reporting = false;
      server.Dispose();
      base.Dispose();
    }

    [Fact]
    public void errorReportingSendsTheGamesErrorsToTheServerOfItsDsnSetting() {
      Environment.SetEnvironmentVariable("SENTRY_DSN", server.url.Replace("http://", "http://pub:sec@") + "7");
      Application.platform = RuntimePlatform.Android;
      try {
        com.beltelor.LORVARELGame.LORVARELErrorReporting.init();
        Debug.LogError("game error");
        // Polls for up to 2000 × 10 ms = 20 s. A timeout is not failed here; Assert.Single fails
        // it.
        for (var i = 0; i < 2000 && server.posted.Count < 1; i++) Thread.Sleep(10);
        var post = Assert.Single(server.posted);
        Assert.Equal("/api/7/store/", post.pathAndQuery);
        Assert.Equal("game error", JsonDocument.Parse(post.body).RootElement.GetProperty("message").GetString());
        Assert.Equal("game error", Java.FirebaseCrash.reported.Last().getMessage());
      }
      finally {
        // Reset in finally so a failed assertion can't leak the DSN or platform into other tests.
        Environment.SetEnvironmentVariable("SENTRY_DSN", null);
        Application.platform = RuntimePlatform.LinuxPlayer;
      }
    }

    [Fact]
    public void loggedErrorsArePostedToTheErrorServerOnceEach() {
      var dsn = DSN.fromDSN(server.url.Replace("http://", "http://pub:sec@") + "42").rightValue.get;
      var onError = new SendOnErrorData(
        "tlpgame", new ErrorReporter.AppInfo("com.test", "1.2", "Test"),
        new ExtraData(add => add("GameVariant", "pony"), add => add("screen", "start")),
        F.some(new UserInterface(
          new These<UserInterface.Id, UserInterface.IpAddress>(new UserInterface.Id("client-1")),
          F.none<string>(), F.none<string>(), new System.Collections.Generic.Dictionary<string, string>()
        ))
      ).createSendOnError(dsn.reportingUrl, dsn.keys, onlySendUniqueErrors: true);
      ErrorReporter.OnError whileTesting = data => { if (reporting) onError(data); };
      whileTesting.registerToUnity();

      Debug.Log("fine");
      Debug.LogError("boom");
      Debug.LogError("boom");
      try { throw new InvalidOperationException("bad"); }
      catch (Exception e) { Debug.LogException(e); }

      // After two posts arrive, the extra 200 ms gives a duplicate post time to show up and fail
      // the count.
      for (var i = 0; i < 2000 && server.posted.Count < 2; i++) Thread.Sleep(10);
      Thread.Sleep(200);
      // Arrival order is not fixed, so the "boom" post is put first.
      var posts = server.posted.OrderBy(p => p.body.Contains("boom") ? 0 : 1).ToArray();
      Assert.Equal(2, posts.Length);
      Assert.All(posts, p => Assert.Equal("/api/42/store/", p.pathAndQuery));
      Assert.Contains("sentry_key=pub, sentry_secret=sec", posts[0].headers["X-Sentry-Auth"]);
      var boom = JsonDocument.Parse(posts[0].body).RootElement;
      // Tags come from the first ExtraData function, extra from the second, and the user id from
      // the Id side of These.
      Assert.Equal(("boom", "pony", "start", "client-1"), (
        boom.GetProperty("message").GetString(), boom.GetProperty("tags").GetProperty("GameVariant").GetString(),
        boom.GetProperty("extra").GetProperty("screen").GetString(), boom.GetProperty("user").GetProperty("id").GetString()
      ));
      var frames = JsonDocument.Parse(posts[1].body).RootElement.GetProperty("stacktrace").GetProperty("frames");
      // The stack frames must reach this test method, where the exception was thrown.
      Assert.Contains(frames.EnumerateArray(), f => f.GetProperty("function").GetString().Contains(nameof(loggedErrorsArePostedToTheErrorServerOnceEach)));
    }

    [Fact]
    public void aDsnWithoutKeysOrProjectIsRefusedWithTheReason() {
      Assert.Contains("not an http(s) url", DSN.fromDSN("").leftValue.get);
      Assert.Contains("'public:secret' keys", DSN.fromDSN("http://127.0.0.1:9/1").leftValue.get);
      Assert.Contains("does not name a project", DSN.fromDSN("http://a:b@127.0.0.1:9/").leftValue.get);
      var dsn = DSN.fromDSN("https://a:b@errors.test/base/7").rightValue.get;
      Assert.Equal(("https://errors.test/base/api/7/store/", "a", "b"), (dsn.reportingUrl.url, dsn.keys.publicKey, dsn.keys.secretKey));
    }
  }
}
