/*
 * Bootstraps a Unity game's shared services and debug tooling. The static gameStart runs once: it
 * sets the log level, error reporting, analytics referrer reporting and the ErrorsInYourFace
 * overlay. The constructor then fixes screen orientation and sleep timeout, and applies the remote
 * configuration's GA whitelist once it arrives. It also creates the in-app billing object and
 * registers debug console entries, with optional timing scopes around each phase. Two static
 * helpers turn observables into an audio volume fade and a full-screen input blocker.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Bindings.android.telephony;
using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.crash;
using com.beltelor.CalroRa.Android.Bindings.com.beltelor.calrora;
using com.beltelor.CalroRa.Android.Bindings.com.beltelor.calrora.crash_reporting;
using com.beltelor.CalroRa.Android.Bindings.java.lang;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Components.errors_in_your_face;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Logger.Reporting;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Coroutine = com.beltelor.CalroRa.Concurrent.Coroutine;
namespace com.beltelor.LORVARELGame {
public class LORVARELGame {
  /// <summary>
  /// App version read from Android package.
  /// 
  /// editor if we're in editor.
  /// </summary>
  public static readonly string appVersion;

  /// <summary>
  /// Stored flag exposed as a toggle in the debug console's Ads section.
  /// </summary>
  public static readonly PrefVal<bool> adNetworkLogging =
    PrefVal.player.boolean("LORVARELGame_adNetworkLogging", false, true);
  public static readonly PrefVal<bool> adNetworkTestMode =
    PrefVal.player.boolean("LORVARELGame_adNetworkTestMode",false,true);

  /// <summary>
  /// appVersion is only assigned in the editor or on Android, so on other platforms it stays null
  /// and the log line ends after "App version: ".
  /// </summary>
  static LORVARELGame() {
    if (Application.isEditor) appVersion = "editor";
    else if (Application.platform == RuntimePlatform.Android)
      appVersion = AndroidActivity.versionName;
    Log.info("App version: " + appVersion);
  }

  /// <summary>
  /// Set only after every step of gameStart succeeds, so if a step throws, the next call runs all
  /// steps again.
  /// </summary>
  static bool gameStartCalled = false;

  public static void gameStart(LORVARELAnalytics analytics) {
    if (gameStartCalled) return;

    ReadLogLevel.readLogLevel(Log.defaultLogger);
    LORVARELErrorReporting.init();
    RocqAnalytics.instance.initialize();

    LORVARELAnalyticsReportReferrer.report(
      analytics,
      LORVARELAnalyticsReportReferrer.referrerReported,
      LORVARELAnalyticsGAClient.referrer
    );

    {
      // Persisted preference that lets release builds turn the overlay on without a debug build.
      var eiyfEnabled = PrefVal.player.boolean(
        "ErrorsInYourFace_enabled", false
      );
      // Enabled unconditionally in the editor and debug builds; elsewhere only when the stored
      // preference is true.
      var eiyf = new ErrorsInYourFace.Init(10) {
        enabled = Application.isEditor || Debug.isDebugBuild || eiyfEnabled.value
      };
      // The handler runs on every console show. "Enabled now" changes only this overlay instance,
      // while the PrefVal toggle changes the stored value read at the next gameStart.
      DConsole.instance.onShow += dc => {
        var dcr = dc.registrarFor(nameof(ErrorsInYourFace));
        dcr.registerToggle("Enabled now", () => eiyf.enabled, v => eiyf.enabled = v);
        dcr.registerToggle("Enabled PrefVal", eiyfEnabled);
        // Adds one test button per LogType value, each logging a message at that level.
        foreach (var logType in EnumUtils.GetValues<LogType>())
          dcr.register(
            $"Test {logType}", 
            () => DebugUtils.log(logType, $"{logType} test.")
          );
      };
    }

    gameStartCalled = true;
  }

  /// <param name="portrait">Is this a portrait game?</param>
  /// <param name="configuration">
  /// This can fail when configuration can't be fetched from server!
  /// </param>
  /// <param name="skus">Products IDs for to lookup in IAB</param>
  // Timing is optional so we can test LORVARELGame
  public LORVARELGame(
    bool portrait,
    Future<LORVARELConfig> configuration,
    TLPIAB.InitData iabOpts,
    LORVARELAnalytics analytics,
    LORVARELAnalyticsSettings analyticsSettings,
    ImmutableArray<string> skus,
    Option<ITiming> timing = default(Option<ITiming>),
    int sleepTimeout = SleepTimeout.NeverSleep
  ) {
    // The option loop sets the level only when a stored level exists; otherwise the logger keeps
    // its current level.
    foreach (var level in ReadLogLevel.level.value)
      Log.defaultLogger.level = level;
    var log = Log.defaultLogger.withScope("[LORVARELGame]");
    // in case this class somehow missed gameStart call
    LORVARELErrorReporting.init();

    this.portrait  = portrait;
    // Orientation list and autorotate flags both derive from portrait, so a portrait game never
    // rotates into landscape and vice versa.
    this.screenOrientations = portrait
      ? new[] { ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown }
      : new[] { 
        ScreenOrientation.Landscape, ScreenOrientation.LandscapeLeft, 
        ScreenOrientation.LandscapeRight 
      };
    Screen.autorotateToLandscapeLeft = !portrait;
    Screen.autorotateToLandscapeRight = !portrait;
    Screen.autorotateToPortrait = portrait;
    Screen.autorotateToPortraitUpsideDown = portrait;

    Screen.sleepTimeout = sleepTimeout;

    // Each openScope is paired with a closeScope below; when timing is None these calls do
    // nothing.
    timing.forEach(t => t.openScope("analytics"));

    // Until the configuration future completes, gaWhitelist keeps whatever value it already had.
    configuration.onComplete(cfg => {
      if (log.isDebug()) log.debug(
        "Setting analytics whitelists:\n" +
        $"GA: {cfg.analyticsEventWhitelist.gaWhitelist.asDebugString()}"
      );
      analyticsSettings.gaWhitelist.value = cfg.analyticsEventWhitelist.gaWhitelist;
    });
    this.analytics = analytics;

    DConsole.instance.onShow += dc => {
      var dcr = dc.registrarFor(nameof(LORVARELAnalytics));
      dcr.register($"Send {nameof(AE_LORVARELAds_AdFetch)}",
        () => analytics.report(
          new AE_LORVARELAds_AdFetch(
            AdNetwork.TestNetwork, AdType.Interstitial,
            AdFetchReportState.Done
          )
        )
      );
    };

    timing.forEach(t => t.closeScope());

    timing.forEach(t => t.openScope("iab"));
    // Created after analytics is assigned because the billing object receives the same analytics
    // instance.
    iab = TLPIAB.create(analytics, iabOpts, skus);
    timing.forEach(t => t.closeScope());

    timing.forEach(t => t.openScope("dconsole"));
    DConsole.instance.onShow += dc => {
      var dcr = dc.registrarFor("LORVARELGame");

      dcr.register("App Version", () => appVersion);
      dcr.register("LORVARELConfig Version", () => 42);
      dcr.register("Analytics ID", () => LORVARELGameAnalytics.clientId);
      dcr.register(
        "Config geocoding result",
        () => configuration.value.flatMap(c => c.deviceGeocoding)
      );
      dcr.register("GA whitelist", () => analyticsSettings.gaWhitelist.value.mkString(", "));
      // Five-step countdown before deleting all PlayerPrefs, which also clears the PrefVal
      // settings declared in this class.
      dcr.registerCountdown("Clear PlayerPrefs", 5, PlayerPrefs.DeleteAll);

      foreach (var first in DConsole.bools) {
        // Produces the labels "first" and "non-first" for the two values of DConsole.bools.
        var firstStr = first ? nameof(first) : "non-" + nameof(first);
        dcr.register(
          $"Send test referrer {firstStr}",
          () => analytics.report(
            new AE_Referrer(
              new GAReferrer("dconsole-test-referrer"), first
            )
          ).crunchyResult.get
        );
      }

      var dcErrors = dc.registrarFor($"{nameof(LORVARELGame)} - Errors");
      dcErrors.register(
        "Generate example backtrace",
        () => {
          foreach (var elem in BacktraceElem.generateFromHere())
            log.debug($"UBT: {elem}");
        }
      );
      if (Application.platform == RuntimePlatform.Android) {
        dcErrors.register(
          "Generate example Android backtrace",
          () => {
            foreach (var elem in BacktraceElem.generateFromHere())
              log.debug($"ABT: {elem.asAndroid()}");
          }
        );
        // Parts.firebase chooses the real or no-op implementation, so these buttons exist on
        // Android either way.
        IFirebaseCrash firebaseCrash = Parts.firebase
          ? new FirebaseCrash()
          : new FirebaseCrashNoOp();
        dcErrors.register(
          "FirebaseCrash initialized?",
          () => firebaseCrash.isSingletonInitialized
        );
        // Sends a synthetic error whose single backtrace element carries file info; the next entry
        // sends the same without file info.
        dcErrors.register("Firebase test report", () => firebaseCrash.report(
          UnityError.fromErrorData(new ErrorReporter.ErrorData(LogType.Error, $"{nameof(DConsole)} test", ImmutableList.Create(
            new BacktraceElem(
              "com.test.dconsole:TestReport",
              F.some(new BacktraceElem.FileInfo("test.cs", 100))
            )
          )))
        ));
        dcErrors.register(
          "Firebase test report wo stacktrace", () => firebaseCrash.report(
            UnityError.fromErrorData(new ErrorReporter.ErrorData(LogType.Error, $"{nameof(DConsole)} test", ImmutableList.Create(
              new BacktraceElem(
                "com.test.dconsole:TestReportWOStacktrace",
                Option<BacktraceElem.FileInfo>.None
              )
            )))
          )
        );
      }
      dcErrors.register("Log warn msg", () => log.warn($"{nameof(DConsole)} test warn message."));
      dcErrors.register("Log error msg", () => log.error($"{nameof(DConsole)} test error message."));
      dcErrors.register("Throw Exception", () => {
        throw new Exception("Well, you've requested a test exception, so here you have it!");
      });

      var dcAds = dc.registrarFor($"{nameof(LORVARELGame)} - Ads");
      dcAds.registerToggle(nameof(adNetworkLogging), adNetworkLogging);
      dcAds.registerToggle(nameof(adNetworkTestMode), adNetworkTestMode);
      // Registered on the console itself rather than the Ads registrar. It lists every network
      // known to the provider factories as a choice for the forced-init set.
      dc.registerHashSet(
        "devForceInitAdNetworks",
        AdNetworkProvider.devForceInitAdNetworks,
        AdNetworkProvider.factories.Select(f => f.adNetwork)
      );
    };

    if (Application.platform == RuntimePlatform.Android) {
      DConsole.instance.onShow += dc => {
        var dcr = dc.registrarFor("Android");
        // The telephony manager is fetched when the console opens, and each button reads its value
        // at press time.
        var tm = AndroidActivity.current.telephonyManager;
        dcr.register("SIM Country code", () => tm.simCountryIso);
        dcr.register("Network Country code", () => tm.networkCountryIso);
        dcr.register("Phone Type", () => tm.phoneType);
        dcr.register("Phone Country code", () => tm.phoneCountryIso);
        dcr.register(
          "Last Known Location Country Code",
          () => LORVARELBridge.countryCodeFromLastKnownLocation
        );
        dcr.register("Install Referrer", () => AndroidActivity.installReferrer);
        dcr.register(
          $"Install {nameof(GAReferrer)}",
          () => AndroidActivity.installReferrer.map(GAReferrer.fromQueryString)
        );
      };
    }

    // Each completed mouse sequence logs and reports AE_DConsoleInvoked to analytics.
    DConsole.registerDebugSequence(
      new DConsole.DebugSequenceMouseData(2, 2, ImmutableList.Create(
        0, 1, 3, 1, 0, 2, 3, 2, 3
      ))
    ).subscribe(_ => {
      if (log.isInfo()) log.info("Debug console sequence invoked");
      analytics.report(new AE_DConsoleInvoked());
    });
    if (log.isInfo()) log.info("Debug console sequence registered.");

    timing.forEach(t => t.closeScope());
  }

  [UsedImplicitly]
  public readonly LORVARELAnalytics analytics;
  public readonly bool portrait;
  public readonly ScreenOrientation[] screenOrientations;
  public readonly ITLPIAB iab;

  /// <summary>
  /// Maps disabledObs to audio fades. coroutineData holds the volume read at the latest emission
  /// together with that emission's fade coroutine.
  /// </summary>
  public static void disableGameSound(
    com.beltelor.CalroRa.Reactive.IObservable<bool> disabledObs, ILog log
  ) {
    // float = level before coroutine was started
    var coroutineData = F.none<Tpl<float, Coroutine>>();
    disabledObs.subscribe(disabled => {
      if (log.isDebug()) 
        log.debug($"Disable Game Sound change: {nameof(disabled)}={disabled}");

      // Stops the running fade so two coroutines never write AudioListener.volume at once.
      foreach (var d in coroutineData)
        d._2.stop();

      var originalLevel = AudioListener.volume;
      // Fades over 0.2 s. Disabling targets 0; enabling targets the volume stored at the previous
      // emission, or 1 if there was none. Example: with volume 0.8, true stores 0.8 and fades to
      // 0, then false fades back to 0.8.
      var fadeCoroutine = ASync.StartCoroutine(soundCoroutine(
        0.2f, disabled ? 0 : coroutineData.fold(1f, t => t._1)
      ));

      coroutineData = F.t(originalLevel, fadeCoroutine).some();
    });
  }

  /// <summary>
  /// Uses realtimeSinceStartup, so the fade runs even when Time.timeScale is 0.
  /// </summary>
  private static System.Collections.IEnumerator soundCoroutine(
    float durationS, float targetLevel
  ) {
    var startLevel = AudioListener.volume;
    var startTime = Time.realtimeSinceStartup;
    var endTime = startTime + durationS;

    for (
      var time = startTime; 
      time < endTime; 
      time = Time.realtimeSinceStartup
    ) {
      // Linear interpolation by elapsed fraction. For a 0.2 s fade from 1 to 0, the volume at 0.1
      // s is 0.5.
      AudioListener.volume = Mathf.Lerp(
        startLevel, targetLevel, Mathf.InverseLerp(startTime, endTime, time)
      );
      yield return null;
    }
    // The loop exits before the fraction reaches 1, so the exact target is written at the end.
    AudioListener.volume = targetLevel;
  }

  /// <summary>
  /// Instantiates the BlockUI prefab once from Resources, keeps it across scene loads and starts it
  /// hidden.
  /// </summary>
  public static void disableUIInput(
    com.beltelor.CalroRa.Reactive.IObservable<Option<BlockUI>> disabledObs, ILog log
  ) {
    var blockUI = Object.Instantiate(
      Resources.Load<LORVARELGameBlockUI>("LORVARELGame BlockUI")
    );
    Object.DontDestroyOnLoad(blockUI.gameObject);
    blockUI.gameObject.SetActive(false);
    disabledObs.subscribe(disabled => {
      if (log.isDebug())
        log.debug($"Disable UI Input change: {nameof(disabled)}={disabled}");

      // Some shows the blocker and sets the spinner from showSpinner; None hides it and leaves the
      // spinner state unchanged.
      blockUI.gameObject.SetActive(disabled.isSome);
      foreach (var ui in disabled)
        blockUI.spinner.gameObject.SetActive(ui.showSpinner);
    });
  }

  public const int DEFAULT_SLEEP_TIMEOUT = SleepTimeout.NeverSleep;

  /// <summary>
  /// True only on iOS and Android when billingSupported holds a nested Some; on every other
  /// platform it is false.
  /// </summary>
  public bool canPurchaseNoAds {
    get {
      switch (Application.platform) {
        case RuntimePlatform.IPhonePlayer:
        case RuntimePlatform.Android:
          return iab.billingSupported.value.flatten().isSome;
      }
      return false;
    }
  }
}
}
