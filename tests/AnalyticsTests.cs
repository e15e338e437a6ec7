using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.nazara;
using Server;
using UnityEngine;
using Xunit;
using Coroutine = com.beltelor.CalroRa.Concurrent.Coroutine;

namespace Game.Tests {
  public class AnalyticsTests : EngineTest {
    readonly StandInServer server = new StandInServer();
    readonly ILog log = new UnityLog();
    /// <summary>
    /// Dispose clears these, so later tests don't inherit them.
    /// </summary>
    static readonly string[] envVars = { "CRUNCHY_URL", "GA_URL", "ANALYTICS_IDS" };

    public AnalyticsTests() {
      // The collector and GA both point at the in-process server. GA posts arrive on the
      // "/collect" path.
      Environment.SetEnvironmentVariable("CRUNCHY_URL", server.url);
      Environment.SetEnvironmentVariable("GA_URL", server.url + "collect");
      Environment.SetEnvironmentVariable("ANALYTICS_IDS", "UA-1");
      Application.platform = RuntimePlatform.Android;
      Java.FirebaseAnalytics.logged.Clear();
      Java.AccountManager.accounts.Clear();
      Java.InstallReferrer.referrer = null;
    }

    public override void Dispose() {
      foreach (var v in envVars) Environment.SetEnvironmentVariable(v, null);
      // Puts back the platform the constructor changed to Android.
      Application.platform = RuntimePlatform.LinuxPlayer;
      server.Dispose();
      base.Dispose();
    }

    IReadOnlyList<StandInServer.Post> posts(int count) {
      // Waits until at least count posts have arrived, then returns all of them, which may be more
      // than count.
      waitUntil(() => server.posted.Count >= count);
      return server.posted;
    }

    LORVARELAnalytics stack(params string[] gaWhitelist) {
      var settings = new LORVARELAnalyticsSettings();
      settings.gaWhitelist.value = gaWhitelist.ToImmutableHashSet();
      return LORVARELGameAnalytics.stack(
        F.some(new GeocodeResult("LT")), Future.successful(F.some("exp-a")), settings, log
      );
    }

    static Dictionary<string, string> query(string pathAndQuery) =>
      System.Web.HttpUtility.ParseQueryString(new Uri("http://x" + pathAndQuery).Query) is var q
        ? q.AllKeys.ToDictionary(k => k, k => q[k]) : null;

    [Fact]
    public void anEventFansOutToGAFirebaseAndTheCollector() {
      // The event has to be on the GA allow list to reach GA as well as the collector.
      Assert.True(run(stack("dconsole_invoked").report(new AE_DConsoleInvoked()).crunchyResult.get));

      // Two posts are expected: the collector and GA. Firebase is logged in-process and sends
      // nothing.
      var sent = posts(2);
      var collector = sent.Single(p => p.pathAndQuery.StartsWith("/evt/"));
      Assert.StartsWith("/evt/dconsole?crunchy_ver=5&app=kids-racing&user-id=", collector.pathAndQuery);
      var q = query(collector.pathAndQuery);
      Assert.Equal(("LT", "exp-a"), (q["device-country"], q["ab-test-name"]));
      var ga = query("/?" + sent.Single(p => p.pathAndQuery == "/collect").body);
      Assert.Equal(("UA-1", "event", "dconsole_invoked"), (ga["tid"], ga["t"], ga["ea"]));
      // GA's client id has to match the collector's user-id.
      Assert.Equal(q["user-id"], ga["cid"]);
      Assert.Equal("dconsole_invoked", Java.FirebaseAnalytics.logged.Single().name);
    }

    [Fact]
    public void theDevelopmentStackSendsCollectorEventsAndItsKeepAliveOnTheFrameLoop() {
      var devel = new LORVARELAnalyticsStackDevel(
        F.some(LORVARELGameAnalytics.crunchy(F.none<GeocodeResult>(), Future.successful(F.none<string>()))), log
      );
      Assert.True(run(devel.report(AE_GASessionKeepAlive.instance).crunchyResult.get));
      devel.report(new AE_Generic(AE_Generic.Kind.AgeGatePassed));
      posts(1);
      // A keep-alive post is due one DEFAULT_KEEP_ALIVE period after the stack starts, and it must
      // follow the generic event.
      Engine.Run(LORVARELGameAnalytics.DEFAULT_KEEP_ALIVE.seconds + 0.1f);

      var types = posts(2).Select(p => p.pathAndQuery.Split('?')[0]);
      Assert.Equal(new[] { "/evt/generic-event", "/evt/session_keep_alive" }, types);
    }

    [Fact]
    public void theAllowListPassesListedAndUnnamedEventsOnly() {
      var reported = new List<IConvertableToGA>();
      var allowed = Ref.a(ImmutableHashSet.Create("other"));
      var whitelist = LORVARELAnalyticsWhitelist.a(new Stage<IConvertableToGA>(reported), allowed, log);

      // An event whose name is not allowed gives None. An event without a GA name passes.
      Assert.True(whitelist.report(AE_GASessionKeepAlive.instance).isNone);
      var unnamed = new UnnamedGA();
      Assert.True(whitelist.report(unnamed).isSome);
      // The allowed set is a Ref read on each report, so a name added later takes effect at once.
      allowed.value = allowed.value.Add(AE_SessionKeepAlive.EVENT_NAME);
      Assert.True(whitelist.report(AE_GASessionKeepAlive.instance).isSome);
      Assert.Equal(new IConvertableToGA[] { unnamed, AE_GASessionKeepAlive.instance }, reported);
    }

    [Fact]
    public void keepAlivesGoOutEachPeriodAndAnEventRestartsTheTimer() {
      var time = new TestTimeContext();
      var reported = new List<ICrunchyEvent>();
      var keepAlive = LORVARELAnalyticsKeepAlive.a(
        new Stage<ICrunchyEvent>(reported), new Duration(10000), "test",
        AE_CrunchySessionKeepAlive.instance, log, time
      );
      var evt = new AE_Generic(AE_Generic.Kind.ConsentPassed);

      // With a 10-second period: the keep-alive goes out at t=10; the event at t=15 restarts the
      // timer, so t=20 sends nothing. Keep-alives then follow at t=25 and t=35, three in all.
      time.advance(10);
      time.advance(5);
      keepAlive.report(evt);
      time.advance(6);
      Assert.Equal(new ICrunchyEvent[] { AE_CrunchySessionKeepAlive.instance, evt }, reported);
      time.advance(4);
      time.advance(10);
      Assert.Equal(3, reported.Count(e => e == AE_CrunchySessionKeepAlive.instance));
    }

    [Fact]
    public void theCollectorRequestIsSignedOverItsQueryStringAndPostsTheEventsData() {
      var p = new CrunchyParams(
        CrunchyVersion.default_, new Url("http://collector.test/"), "app", "user 1", F.none<string>(),
        F.some("pony"), Future<Option<string>>.unfulfilled
      );
      var evt = new AE_DataMonetization("ad-1", AE_DataMonetization.IdKind.ADID, F.none<AE_DataMonetization.Data>());

      var request = CrunchyRequest.build(p, evt.crunchy);

      // The space in the user id is sent as %20. The query's parameter order is part of what gets
      // signed.
      const string qs = "crunchy_ver=5&app=app&user-id=user%201&game-variant=pony";
      Assert.Equal("http://collector.test/evt/data-monetization?" + qs, request.url.url);
      // The signature is the lowercase hex SHA-256 of base64("5;<query>;salt=<app>").
      var signed = Convert.ToBase64String(Encoding.UTF8.GetBytes($"5;{qs};salt=app"));
      Assert.Equal(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(signed))).ToLowerInvariant(), request.authKey.asString());
      // opted_out is True when no data is given.
      Assert.Equal(new[] { "id=ad-1", "id_kind=adid", "opted_out=True" }, request.postData.Select(kv => $"{kv.Key}={kv.Value}"));
    }

    [Fact]
    public void dataMonetizationIsReportedOnlyForAnAgeThatAllowsItWithTheHashedEmails() {
      // The leading space and capitals must go before hashing. Only the com.google account's email
      // is used.
      Java.AccountManager.accounts.Add(new Java.Account(" Kid@Example.com", "com.google"));
      Java.AccountManager.accounts.Add(new Java.Account("nickname", "com.other"));
      var analytics = stack();
      var adInfo = LORVARELGameAnalytics.androidAdvertisingIdClientInfo;

      // Only the second call, which differs in its second flag, may post. The 0.3-second wait at
      // the end checks that nothing else arrives.
      LORVARELGameDataMonetization.init(true, false, DateTime.Today, Gender.Girl, analytics, adInfo);
      LORVARELGameDataMonetization.init(true, true, DateTime.Today, Gender.Girl, analytics, adInfo);

      var post = posts(1).Single();
      var form = query("/?" + post.body);
      Assert.Equal((Java.AdvertisingIdClient.id, "False"), (form["id"], form["opted_out"]));
      var email = Encoding.UTF8.GetBytes("kid@example.com");
      string hex(byte[] b) => Convert.ToHexString(b).ToLowerInvariant();
      // The emails field is MD5|SHA-1|SHA-256 of the normalised address, each in lowercase hex.
      Assert.Equal($"{hex(MD5.HashData(email))}|{hex(SHA1.HashData(email))}|{hex(SHA256.HashData(email))}", form["hashed_emails"]);
      Assert.Equal(Java.JavaSystem.properties["http.agent"], form["system_ua"]);
      var qs = post.pathAndQuery.Substring(post.pathAndQuery.IndexOf('?') + 1);
      var signed = Convert.ToBase64String(Encoding.UTF8.GetBytes($"5;{qs};salt=kids-racing"));
      Assert.Equal(hex(SHA256.HashData(Encoding.UTF8.GetBytes(signed))), post.headers["X-Crunchy-Auth"]);
      waitUntil(() => false, 0.3f);
      Assert.Single(server.posted);
    }

    [Fact]
    public void theReferrerIsReportedFirstUntilTheCollectorTakesIt() {
      Java.InstallReferrer.referrer = "utm_source=store&utm_campaign=spring";
      var referrerReported = Ref.a(false);
      // Nothing listens on a freshly freed port, so this first report fails and the flag stays
      // false.
      Environment.SetEnvironmentVariable("CRUNCHY_URL", $"http://127.0.0.1:{StandInServer.freePort()}/");
      var refused = stack();
      LORVARELAnalyticsReportReferrer.report(refused, referrerReported, LORVARELAnalyticsGAClient.referrer);
      waitUntil(() => false, 0.5f);
      Environment.SetEnvironmentVariable("CRUNCHY_URL", server.url);
      var analytics = stack();

      LORVARELAnalyticsReportReferrer.report(analytics, referrerReported, LORVARELAnalyticsGAClient.referrer);
      waitUntil(() => referrerReported.value);
      LORVARELAnalyticsReportReferrer.report(analytics, referrerReported, LORVARELAnalyticsGAClient.referrer);

      var sent = posts(2).Select(p => query(p.pathAndQuery)).ToArray();
      // The first report that gets through still says first-report=True. Once the flag is set, the
      // next one says False.
      Assert.Equal(new[] { "True", "False" }, sent.Select(q => q["first-report"]));
      Assert.Equal(("store", "spring"), (sent[0]["campaign-source"], sent[0]["campaign-name"]));
      Assert.True(referrerReported.value);
    }

    [Fact]
    public void eventsConvertAsTheirFilesSay() {
      Assert.Equal("InitNet", new AE_Loader_Config(AE_Loader_Config.Kind.InitFromNet, "c").crunchy.queryParams[0].Value);
      Assert.Equal("InstallBtn", new AE_XPromo_Game(AE_XPromo_Game.Kind.ClickedInstall, "g").crunchy.queryParams[0].Value);
      var bootup = new AE_Bootup(F.none<LastSessionData>(), F.some(new Age(7)), F.some(Gender.Boy)).crunchy;
      Assert.Equal(new[] { "age=7", "gender=boy" }, bootup.queryParams.Select(kv => $"{kv.Key}={kv.Value}"));
      Assert.True(new AE_DConsoleInvoked().toFirebase().isRight);
      var badName = new NamedFirebaseEvent("bad-name");
      // A hyphen is not allowed in a Firebase event name, so conversion gives exactly one error.
      Assert.Single(badName.toFirebase().leftValue.get);
    }

    [Fact]
    public void nazaraGivesNoSdkAndReadsAdCloseMapsFromJava() {
      Assert.Equal(F.none<INazaraApi>(), run(NazaraApi.init(true)));
      var map = new AndroidJavaObject("java.util.HashMap");
      map.Call("put", "Ad Network", "kidoz");
      var errors = new AndroidJavaObject("java.util.HashMap");
      // An empty "Error Msg" counts as no error. Only a non-empty message is reported.
      errors.Call("put", "Error Msg", "");

      var result = new NazaraApi.AdCloseResult(NazaraApi.AdCloseReason.Closed, map, F.some(errors));
      Assert.Equal(("kidoz", false), (result.adNetwork, result.errorInBetween.isSome));
      errors.Call("put", "Error Msg", "timeout");
      Assert.Equal(F.some("timeout"), new NazaraApi.AdCloseResult(NazaraApi.AdCloseReason.Closed, map, F.some(errors)).errorInBetween);
      var broken = new NazaraApi.AdCloseResult(NazaraApi.AdCloseReason.Skipped, new AndroidJavaObject("android.os.Bundle"), F.none<AndroidJavaObject>());
      // A Bundle where a HashMap is expected gives "N/A" as the network.
      Assert.Equal("N/A", broken.adNetwork);
    }

    class Stage<A> : LORVARELAnalyticsPipelineStage<A, int> where A : IAnalyticsEvent {
      readonly List<A> reported;
      public Stage(List<A> reported) { this.reported = reported; }
      /// <summary>
      /// Records the event and returns how many have been recorded so far.
      /// </summary>
      public int report(A data) { reported.Add(data); return reported.Count; }
    }

    class UnnamedGA : IConvertableToGA { }

    class NamedFirebaseEvent : IFirebaseEvent {
      public NamedFirebaseEvent(string eventName) { this.eventName = eventName; }
      public string eventName { get; }
      public IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
        new Dictionary<string, OneOf<string, long, double>>();
    }

    /// <summary>
    /// A clock the test moves by hand.
    /// </summary>
    class TestTimeContext : ITimeContext {
      /// <summary>
      /// Its next firing time moves on by whole periods from the previous one, not from the
      /// advance, so timing doesn't drift.
      /// </summary>
      class Timer : Coroutine {
        public float period, next;
        public Fn<bool> f;
        public bool stopped;
        public void stop() => stopped = true;
      }

      readonly List<Timer> timers = new List<Timer>();
      float now;

      public Coroutine every(Duration duration, Fn<bool> f, string name) {
        var t = new Timer { period = duration.seconds, next = now + duration.seconds, f = f };
        timers.Add(t);
        return t;
      }

      public void advance(float seconds) {
        now += seconds;
        // The copy lets a callback start a timer without breaking the loop. A timer started that
        // way waits for a later advance.
        foreach (var t in timers.ToArray())
          while (!t.stopped && t.next <= now) {
            t.next += t.period;
            t.stopped = !t.f();
          }
      }
    }
  }
}
