/*
 * Drives the startup sequence of the loader scene: a short device geocoding lookup, then a consent
 * dialog and an age and gender dialog, each skipped when player prefs already hold an answer, then
 * a coroutine that starts the config fetch, additively loads the main scene, parses the configs
 * and hands off to InitializationController. Control flows Start → afterGeocoding →
 * startConsentGate → startAgeGate → startInit → initialize, with the dialog steps continuing from
 * event callbacks. The progress slider is shared state: scene loading fills the band between
 * sceneLoadStart and sceneLoadEnd, and each reported init stage fills an equal slice of the
 * remainder. Stage timings are logged and reported to analytics against a static stopwatch, and
 * the loader scene unloads itself when initialization ends.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Diagnostics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.FallbackAds;
using TextureSize = Code.Utils.TextureSize;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELGame.utilities.packetzoom;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using static Assets.Code.Screens.ScreenController;
using Assets.Code.Utils;
using Code.Init;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Utilities;
using UnityEngine.SceneManagement;
using Logger = com.beltelor.CalroRa.Logger.Log;
using UnityEngine.UI;
using AdvancedInspector;
using JetBrains.Annotations;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Logger;
using DataForGameTypeFKR = Assets.Code.GameType.DataForGameTypeFKR;
using FKRsGameConfig = Assets.Code.Configuration.FKRsGameConfig;

namespace Assets.Code.Init {
	public class Loader : MonoBehaviour, IMB_Start, IMB_Awake, IMB_OnValidate {
		/// <summary>
		/// Scene-load progress thresholds. Each one fires a single "Progress N%" analytics event
		/// the first time loading reaches it.
		/// </summary>
		static readonly ImmutableArray<float> eventsOnProgress = ImmutableArray.Create(0.25f, 0.5f, 0.75f, 1f);

		/// <summary>
		/// Slider fraction where the main scene load band begins. OnValidate keeps this no greater
		/// than sceneLoadEnd.
		/// </summary>
		[UnityEngine.SerializeField, RangeValue(0, 1)] float sceneLoadStart = 0.2f;
		/// <summary>
		/// Slider fraction where scene loading ends and per-stage progress takes over, up to 1.
		/// </summary>
		[UnityEngine.SerializeField, RangeValue(0, 1)] float sceneLoadEnd = 0.7f;

		[UnityEngine.SerializeField, NotNull] RuntimeSceneRef mainScene;
		[UnityEngine.SerializeField, NotNull] AgeGate ageGate;
		[UnityEngine.SerializeField, NotNull] ConsentGate consentGate;
		[UnityEngine.SerializeField, NotNull] GameObject logo;
		[UnityEngine.SerializeField, NotNull] Slider slider;
		[UnityEngine.SerializeField, NotNull] Canvas canvas;
		[UnityEngine.SerializeField, NotNull] Image sliderFill;
		[UnityEngine.SerializeField, NotNull] Text status;
		[UnityEngine.SerializeField, NotNull] LoaderStyle loaderStyle;
		[UnityEngine.SerializeField, NotNull] AudioListener loaderAudioListener;
		/// <summary>
		/// Seconds passed to startFetchConfigs as the wait for a background fetch used for caching.
		/// </summary>
		[UnityEngine.SerializeField] float waitForBackgroundFetchForCaching = LORVARELGameLoader.DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING.seconds;
		/// <summary>
		/// If geocoding takes longer than this many seconds, the loader continues without a device
		/// location.
		/// </summary>
		[UnityEngine.SerializeField] float waitForLocalGeocodingTimeout = 0.5f;
		[UnityEngine.SerializeField] float waitForConfigsNotCachedS = LORVARELGameLoader.DEFAULT_WAIT_FOR_CONFIGS_NOT_CACHED.seconds;
		[UnityEngine.SerializeField] float waitForConfigsCachedS = LORVARELGameLoader.DEFAULT_WAIT_FOR_CONFIGS_CACHED.seconds;
		[UnityEngine.SerializeField] Texts texts;

		/// <summary>
		/// The controller mouse cursor is enabled only while both this flag and cmcInScreens are
		/// true. startInit clears this flag, and it is set again after the loader scene unloads.
		/// </summary>
		readonly IRxRef<bool> cmcInLoader = RxRef.a(true);
		readonly IRxRef<bool> cmcInScreens = RxRef.a(true);

		[SerializeField, NotNull]
		ControllerMouseCursor _controllerMouseCursor;
		ControllerMouseCursor.Init controllerMouseCursor;

		/// <summary>
		/// Canvas the cursor draws on. It starts as the loader canvas and is switched to
		/// main.canvas once the main scene exists.
		/// </summary>
		IRxRef<Canvas> canvasRx;

		/// <summary>
		/// Measures time since initialize started; it reads zero before total.Start is called, so
		/// earlier reports carry total=0ms.
		/// </summary>
		static readonly Stopwatch total = new Stopwatch();

		static void progressEvent(
			int percentage, Duration stageDuration, LORVARELAnalytics analytics
		) =>
			registerTime($"Progress {percentage}%", stageDuration, analytics);

		/// <summary>
		/// Logs a stage duration together with the total elapsed time, and always reports an
		/// AE_Loader_StageTiming event. The log line uses stageStr when given, otherwise
		/// "stage=&lt;millis&gt;ms".
		/// </summary>
		static void registerTime(
			string name, Duration stageDuration, LORVARELAnalytics analytics, string stageStr = null
		) {
			var totalDuration = new Duration((int) total.ElapsedMilliseconds);
			if (Logger.isInfo) {
				stageStr = stageStr ?? $"stage={stageDuration.millis}ms";
				Logger.info($"[{nameof(Loader)} stopwatch] {name}: total={totalDuration.millis}ms {stageStr}");
			}
			analytics.report(new AE_Loader_StageTiming(name, stageDuration, totalDuration));
		}

		/// <summary>
		/// Hides the gates and the progress bar until the flow needs them. startConsentGate,
		/// startAgeGate and startInit activate or destroy them later.
		/// </summary>
		public void Awake() {
			consentGate.gameObject.SetActive(false);
			ageGate.gameObject.SetActive(false);
			slider.gameObject.SetActive(false);
		}

		/// <summary>
		/// True when the analytics segment value is below int.MaxValue / 2 (1073741823). It also
		/// decides whether the experiment name is prefixed with "PacketZoom" or "Non-PZ".
		/// </summary>
		public static bool packetZoomUsed => LORVARELGameAnalytics.segment.value < int.MaxValue / 2;
		static LORVARELAnalyticsSettings analyticsSettings => LORVARELAnalyticsSettings.instance;

		public void Start() {
			// Sets an initial frame rate from the built-in defaults. initialize later replaces it
			// with the parsed config value unless testing shortcuts are on.
			Application.targetFrameRate = DefaultGameConfigs.common.targetFPS;
			slider.value = 0;
			ReadLogLevel.readLogLevel(Logger.defaultLogger);

			if (packetZoomUsed) initPacketZoom();

			// Both a failed lookup and a timeout flatten to None, so afterGeocoding always runs
			// and simply receives no location.
			LORVARELGeocoder.instance.geocode().timeout(Duration.fromSeconds(waitForLocalGeocodingTimeout))
				.onComplete(e => afterGeocoding(Option.flatten(e.rightValue))
			);
		}

		void afterGeocoding(
			Option<GeocodeResult> deviceGeocoding
		) {
			// The experiment name is not known until configs are parsed. The analytics stack gets
			// the future now, and the promise travels in InitData until initialize completes it.
			var experimentNameF = Future<Option<string>>.async(out var experimentNameP);

			LORVARELAnalytics analytics;
			// With testing shortcuts enabled, a development analytics stack is used. It gets the
			// crunchy backend only when a custom crunchy URL is set in the build info.
			if (TestingShortcuts.enabled) {
				var crunchy = GeneratedBuildInfo.customCrunchyUrl
					.map(_ => LORVARELGameAnalytics.crunchy(deviceGeocoding, experimentNameF));
				analytics = new LORVARELAnalyticsStackDevel(crunchy, Logger.defaultLogger);
			}
			else analytics = LORVARELGameAnalytics
				.stack(deviceGeocoding, experimentNameF, analyticsSettings, Logger.defaultLogger);

			var initData = new InitData(deviceGeocoding, analytics, experimentNameP);

			LORVARELGame.gameStart(analytics);

			canvasRx = new RxRef<Canvas>(canvas);
			controllerMouseCursor = new ControllerMouseCursor.Init(
				_controllerMouseCursor, canvasRx, (int) SRSortingLayers.Foreground
			);
			// Recomputes the cursor's enabled state whenever either flag changes. The subscription
			// is tied to this gameObject's lifetime.
			cmcInLoader.zip(cmcInScreens).subscribeWhileAlive(
				gameObject, t =>
					controllerMouseCursor.enabled.value = t._1 && t._2
			);
			
			const Action onFinish = null;
			{
				// The logo stays hidden while the consent and age dialogs are shown; startInit
				// shows it again.
				logo.SetActive(false);
				startConsentGate(initData, analytics, onFinish);
				loaderStyle.loadingBarStyle.applyStyle(sliderFill);
			}
		}

		#region PacketZoom initialization

		/// <summary>
		/// Calls PZAndroid.Init only when an id/key pair is present. With the None value here, only
		/// the debug message runs.
		/// </summary>
		void initPacketZoom() {
			var idKeyOpt = Option<Tpl<string, string>>.None;
			if (idKeyOpt.isSome) {
				var id_key = idKeyOpt.get;
				if (Logger.isDebug) {
					Logger.rdebug($"{nameof(PZAndroid)}: enabling debug logs");
					PZAndroid.EnableDebugLogs();
					Logger.rdebug($"Initializing {nameof(PZAndroid)}");
				}

				PZAndroid.Init(id_key._1, id_key._2);
			}
			else {
				if (Logger.isDebug)
					Logger.rdebug($"Not initializing {nameof(PZAndroid)} - app id/key not specified.");
			}
		}

		#endregion

		void startConsentGate(InitData initData, LORVARELAnalytics analytics, Action onFinish) {
			// The stored flag persists across sessions, so the consent dialog appears only until
			// the player presses continue once.
			var consentPrefVal = PrefVal.player.boolean("agreeded_on_consent", false);
			if (!consentPrefVal.value) {
				if (Logger.isDebug) Logger.rdebug($"[{nameof(Loader)}] Starting consent dialog");
				var init = new ConsentGate.Init(consentGate);
				// Saves consent, removes the dialog, reports ConsentPassed, and only then moves on
				// to the age gate.
				init.continueClicked.subscribeForOneEvent(_ => {
					consentPrefVal.value = true;
					Destroy(consentGate.gameObject);
					analytics.report(new AE_Generic(AE_Generic.Kind.ConsentPassed));
					startAgeGate(initData, analytics, onFinish);
				});
			}
			else {
				// The gate object is destroyed even when it is skipped, so it never stays in the
				// scene.
				Destroy(consentGate.gameObject);
				startAgeGate(initData, analytics, onFinish);
			}
		}

		void startAgeGate(InitData initData, LORVARELAnalytics analytics, Action onFinish) {
			var dateOfBirth = PrefVal.player.custom(
				"date_of_birth", Option<DateTime>.None, SerializedRW.opt(SerializedRW.dateTime)
			);
			var gender = PrefVal.player.custom(
				"gender", Option<Gender>.None, SerializedRW.opt(Gender_.serializedRW)
			);

			// Both date of birth and gender must be stored to skip the dialog. The foreach runs at
			// most once, and the return prevents the dialog from opening as well.
			foreach (var dateAndGender in dateOfBirth.value.zip(gender.value)) {
				dateAndGender.ua((date, g) => {
					Destroy(ageGate.gameObject);
					startInit(initData, date, g, onFinish);
				});
				return;
			}

			if (Logger.isDebug) Logger.rdebug($"[{nameof(Loader)}] Starting age gate dialog.");
			// Pre-fills the dialog with any stored date of birth. Both answers are saved only
			// after a selection completes.
			var init = new AgeGate.Init(ageGate, dateOfBirth.value);
			init.dateAndGenderSelected.onComplete(tpl => tpl.ua((date, g) => {
				Destroy(ageGate.gameObject);
				dateOfBirth.value = date.some();
				gender.value = g.some();
				analytics.report(new AE_Generic(AE_Generic.Kind.AgeGatePassed));
				startInit(initData, date, g, onFinish);
			}));
		}

		void startInit(InitData initData, DateTime dateOfBirth, Gender gender, Action onFinish) {
			// Turns off the loader's AudioListener before the main scene loads.
			loaderAudioListener.gameObject.SetActive(false);
			if (Logger.isDebug) Logger.rdebug($"[{nameof(Loader)}] Starting init");
			cmcInLoader.value = false;
			slider.gameObject.SetActive(true);
			logo.SetActive(true);
			// If the age cannot be computed, it falls back to Age(0), which is also what
			// dataCollectionAllowed receives.
			var playerAge =
				Age.calculate(dateOfBirth, System.DateTime.Now).rightValue
				.getOrElse(new Age(0));
			LORVARELGameDataMonetization.init(
				Settings.userAllowsDataCollection.value,
				Settings.dataCollectionAllowed(playerAge),
				dateOfBirth,
				gender,
				initData.analytics,
				LORVARELGameAnalytics.androidAdvertisingIdClientInfo
			);
			if (Logger.isDebug) Logger.rdebug($"Player age: {playerAge}, gender: {gender}");
			ASync.StartCoroutine(
				initialize(initData, playerAge, gender, onFinish)
			);
		}

		/// <summary>
		/// With the defaults 0.2 and 0.7, the band is 0.5, so scene progress 0.5 maps to a slider
		/// value of 0.2 + 0.5 × 0.5 = 0.45.
		/// </summary>
		float sceneLoadRange => sceneLoadEnd - sceneLoadStart;
		float restLoadRange => 1f - sceneLoadEnd;
		void sceneLoadProgress(float p) => slider.value = sceneLoadStart + p * sceneLoadRange;

		/// <summary>
		/// One slider slice per InitStageName value. The slice size depends only on the enum's
		/// length, not on how many stages actually get reported.
		/// </summary>
		static readonly int REST_TOTAL_STEPS = Enum.GetValues(typeof(InitStageName)).Length;
		uint currentStep;
		/// <summary>
		/// Each call advances currentStep by one. The status text changes only when a text is
		/// given; otherwise the previous message stays.
		/// </summary>
		void loadProgress(Option<string> statusText) {
			var step = currentStep;
			foreach (var text in statusText) status.text = text;
			// Step 0 is handled separately because step - 1 is unsigned and would wrap around.
			// Example: with 5 enum values and sceneLoadEnd 0.7, step 3 gives 0.7 + 2/5 × 0.3 =
			// 0.82.
			slider.value = step == 0 ? 0 : sceneLoadEnd + (float) (step - 1) / REST_TOTAL_STEPS * restLoadRange;
			if (Logger.isDebug) Logger.rdebug($"[{nameof(Loader)} {nameof(loadProgress)}] step={step} slider={slider.value} {statusText}");
			currentStep++;
		}

		/// <summary>
		/// Waits for configs up to the cached or not-cached limit, depending on whether cached
		/// configs exist.
		/// </summary>
		Duration configFetchMaxTime(bool hasCached) =>
			Duration.fromSeconds(hasCached ? waitForConfigsCachedS : waitForConfigsNotCachedS);

		static A unknownFlavor<A>() =>
			F.throws<A>(new ArgumentException($"Unknown game flavor: {FKRsGeneratedBuildInfo.flavor}"));

		static void onBootup(
			LORVARELAnalytics analytics, Age playerAge, Gender gender
		) {
			// Holds the previous session's data. AE_Retention uses its lastBootup, and AE_Bootup
			// reports it whole.
			var lastSessionDataPV = PrefVal.player.custom(
				"last-session-data", Option<LastSessionData>.None,
				SerializedRW.opt(LastSessionData.serializedRW)
			);
			// Falls back to the current time when no first-bootup date is stored.
			var firstBootUpTime = PrefVal.player.dateTime("first-bootup-date", System.DateTime.Now);
			DConsole.instance.onShow += dc => {
				var reg = dc.registrarFor("Loader");
				reg.register("lastSessionDataPV", () => lastSessionDataPV);
				reg.register("firstBootUpTime", () => firstBootUpTime);
				reg.register("CIBuildInfo", () =>
					$"{"CI_BUILD_REF"} = {GeneratedBuildInfo.CI_BUILD_REF}\n{"CI_BUILD_REF_NAME"} = {GeneratedBuildInfo.CI_BUILD_REF_NAME}\n{"CI_BUILD_ID"} = {GeneratedBuildInfo.CI_BUILD_ID}\n{"CI_PIPELINE_ID"} = {GeneratedBuildInfo.CI_PIPELINE_ID}\n{"CI_BUILD_NAME"} = {GeneratedBuildInfo.CI_BUILD_NAME}\n{"BUILD_DATE"} = {GeneratedBuildInfo.BUILD_DATE}\n"
				);
			};
			analytics.report(
				new AE_Retention(
					firstBootUpTime.value,
					lastSessionDataPV.value.map(d => d.lastBootup)
				)
			);

			TextureSize.registerTextureConsole();

			analytics.report(new AE_Bootup(lastSessionDataPV.value, playerAge.some(), gender.some()));
			{
				// Starts from the stored session data, or LastSessionData.now when none exists,
				// and stamps the current boot time on it.
				var lastSessionData = RxRef.a(
					lastSessionDataPV.value.getOrElse(() => LastSessionData.now)
						.withLastBootup(DateTime.Now)
				);
				// Every change is written back to player prefs, so the timer below persists
				// lastActivity as it moves.
				lastSessionData.subscribe(lsd => {
					if (Logger.isDebug) Logger.rdebug($"Setting last session data to: {lsd}");
					lastSessionDataPV.value = lsd.some();
				});
				// Refreshes lastActivity every 30 seconds. Returning true keeps the timer
				// repeating.
				ASync.EveryXSeconds(30, () => {
					lastSessionData.value = lastSessionData.value.withLastActivity(DateTime.Now);
					return true;
				});
			}
		}

		IEnumerator initialize(
			InitData initData, Age age, Gender gender, Action onFinish
		) {
			var analytics = initData.analytics;

			// Default: back presses are never ignored. Each fallback ad controller below wraps
			// this so presses are ignored while it is displaying.
			IgnoreBackClicks ignoreBackPresses = () => false;

			status.text = texts.startInitialization;

			yield return null;

			onBootup(analytics, age, gender);

			analytics.report(new AE_ScreenView("Preload screen"));

			total.Start();

            var log = Logger.defaultLogger;

			// Each closed scope is reported through registerTime under its scope name. The root
			// scope closes just before the loader scene unloads.
			var timing = new Timing(data => registerTime(data.scope, data.duration, analytics, $"stage={data.durationStr}"));
			timing.openScope("root");

			// Starting a stage advances the slider and status text and opens a timing scope;
			// finishing it closes that scope. Start and finish calls must therefore stay paired
			// and in order.
			var stageReporting = new StageReporting<InitStageName>(
				s => {
					loadProgress(stageNameToText(s));
					timing.openScope($"{s}");
				},

				s => timing.closeScope()
			);

			// Reference point for the config wait limit in waitForImmediateCfgEnumerator.
			var startTime = Duration.fromSeconds(Time.realtimeSinceStartup);
			stageReporting.start(InitStageName.StartFetchConfigs);
			yield return null;

            var urls = LORVARELSettings.configurationUrls;
            // game-common is always requested. The flavor-specific game config is requested only
            // when gameCfgVer has a version, so NonFkrs builds request none.
            var immediateConfigsData = new ImmediateConfigsData<ImmediateConfigData>(
				new ImmediateConfigData(
					"game-common", urls.gameCommon,
                    new CfgVer("game-common-1")
				).some(),
				gameCfgVer.map(ver => new ImmediateConfigData("game", urls.game, ver))
			);
			// The fetch is started here but awaited only after the main scene has loaded, so
			// downloading overlaps scene loading.
			var startFetchConfigsStage = LORVARELGameLoader.startFetchConfigs(
				Duration.fromSeconds(waitForBackgroundFetchForCaching),
				initData.deviceGeocoding, age, immediateConfigsData, urls.lorvarelGame, urls.xpromo, analytics, log
			);
			stageReporting.finish(InitStageName.StartFetchConfigs);

			yield return loadMain(analytics);

			var main = FindObjectOfType<Main>();

            // Without gameData the coroutine stops here. Configs are never parsed, and the loader
            // scene stays loaded.
            if (!main.gameData) {
                Logger.error($"{nameof(Main)}#{nameof(Main.gameData)} is not set!");
                yield break;
            }

            var noAdsSku = main.gameData.gameIAPs.noAds.skuForCurrentPlatform;
			yield return mainLoaded(main, stageReporting);

			stageReporting.start(InitStageName.WaitingForConfigs);
			yield return null;

            yield return startFetchConfigsStage.waitForImmediateCfgEnumerator(
				startTime, configFetchMaxTime, analytics, log
			);
			stageReporting.finish(InitStageName.WaitingForConfigs);

			stageReporting.start(InitStageName.ParsingGameConfig);
			yield return null;

			// Only FKRs game data provides a base car winning chance and guaranteed unlocks; for
			// other data types both stay None.
			var gameDataFKROpt = F.opt(main.gameData as DataForGameTypeFKR);
            var baseChanceOpt =
                gameDataFKROpt.flatMap(data => data.baseCarWinningChanceOpt.value);
            var guaranteedCarUnlocksOpt =
                gameDataFKROpt.flatMap(data => data.guaranteedCarWinningAfterOpt.value)
                .map(ImmutableArray.Create<uint>);

			// fallback ad controller
			var interstitialFallbackControllerOpt = FallbackAdsModule.tryLoadController(
				analytics
			);
			// Chains predicates. With controllers A and B, the result is B.isDisplaying ||
			// A.isDisplaying || false.
			foreach (var controller in interstitialFallbackControllerOpt) {
				var old = ignoreBackPresses;
				ignoreBackPresses = () => controller.isDisplaying || old();
			}

			var interstitialCfgOpt = interstitialFallbackControllerOpt.map(
				controller => new FallbackAdsCfg(() => controller.interstitialFn)
			);

			// Parser and default are picked from the build flavor (Advanced, NonFkrs or Fkrs). Any
			// other flavor throws ArgumentException through unknownFlavor while building these
			// arguments.
			LORVARELGameLoader.IParseConfigsStageResult<GameConfigCommon, IImmediateConfig>
				parseConfigsStage =
					startFetchConfigsStage.parseConfigs(
						noAdsSku,
						gameCommon: Config.configPathedParser("game", GameConfigCommon.parser),
						gameCommonDefault: DefaultGameConfigs.common,
						game: Config.configPathedParser("game",
							FKRsGeneratedBuildInfo.flavor == GameFlavor.Advanced
								? AdvancedMotoGameConfig.parser.map(c => (IImmediateConfig) c)
								: FKRsGeneratedBuildInfo.flavor == GameFlavor.NonFkrs
									? Config.constantParser((IImmediateConfig) NoGameSpecificConfig.instance)
									: FKRsGeneratedBuildInfo.flavor == GameFlavor.Fkrs
										? FKRsGameConfig.parser.map(c => (IImmediateConfig) c)
										: unknownFlavor<Config.Parser<IImmediateConfig>>()
								),
						gameDefault:
							FKRsGeneratedBuildInfo.flavor == GameFlavor.Advanced
								? DefaultGameConfigs.advanced
								: FKRsGeneratedBuildInfo.flavor == GameFlavor.NonFkrs
									? NoGameSpecificConfig.instance
									: FKRsGeneratedBuildInfo.flavor == GameFlavor.Fkrs
										? DefaultGameConfigs.fkrs(baseChanceOpt, guaranteedCarUnlocksOpt)
										: unknownFlavor<IImmediateConfig>(),
						GeneratedBuildInfo.bundleIdentifier, 
						analytics, log, interstitialCfgOpt, timing
					);

			// The config's target FPS overrides the startup value only outside testing builds.
			if (!TestingShortcuts.enabled) {
				var fps = parseConfigsStage.immediateConfigs.gameCommon.targetFPS;
				if (log.isDebug()) log.debug($"Setting target FPS to {fps}.");
				Application.targetFrameRate = fps;
			}
			else {
				if (log.isDebug()) log.debug("Ignoring config FPS, because we are in development.");
			}

			DConsole.instance.onShow += dc => {
				HUDFPS hudfps = null;
				var reg = dc.registrarFor("FPS");
				reg.register("targetFrameRate", () => Application.targetFrameRate);
				// Registers console entries for 15, 30, 45 and 60 fps. fps is copied per iteration
				// so that each closure sets its own value instead of sharing the loop variable.
				for (var debugFps = 15; debugFps <= 60; debugFps += 15) {
					var fps = debugFps;
					reg.register(
						$"target fps={fps}",
						() => {
							Application.targetFrameRate = fps;
							return fps;
						}
					);
				}

				// Keeps the created meter in hudfps so the hide entry can find and destroy it.
				reg.register("Show FPS meter", () => hudfps = HUDFPS.create());
				reg.register(
					"Hide FPS meter", () => F.opt(hudfps),
					_ => {
						Destroy(hudfps.gameObject);
						hudfps = null;
					}
				);
			};

			// Created lazily so the agent is built only when initialization first asks for it.
			LazyVal<GreedyGameInstance> ggLazyInstance;
			{
				var packetZoomExperimentName = packetZoomUsed ? "PacketZoom" : "Non-PZ";
				// Example: with no configured name the result is "Non-PZ"; with configured name
				// "A" and packetZoomUsed true it is "PacketZoom|A".
				Option<string> experimentName = parseConfigsStage.immediateConfigs.gameCommon.analytics.experimentName.fold(
					packetZoomExperimentName, s => $"{packetZoomExperimentName}|{s}"
				).some();
				if (log.isDebug()) log.debug($"Setting experiment name to {experimentName}");
				// Completes the future that the analytics stack received in afterGeocoding.
				initData.experimentNameP.complete(experimentName);

                DConsole.instance.onShow += dc => {
					var reg = dc.registrarFor("parseConfigsStage");
					reg.register("gameCommon", () => parseConfigsStage.immediateConfigs.gameCommon);
					reg.register("game", () => parseConfigsStage.immediateConfigs.game);
					reg.register("deviceGeocoding", () => parseConfigsStage.deviceGeocoding);

					if (!Application.isEditor) {
						// Fixed 16:9 sizes followed by 4:3 sizes. These console entries are
						// registered only outside the editor, each switching to fullscreen at that
						// size.
						Size[] resolutions = {
							new Size(2560, 1440),
							new Size(1920, 1080),
							new Size(1366, 768),
							new Size(1334, 750),
							new Size(1280, 720),
							new Size(1136, 640),
							new Size(854, 480),
							new Size(640, 360),

							new Size(2048, 1536),
							new Size(1024, 768),
							new Size(960, 720),
							new Size(800, 600),
							new Size(640, 480)
						};

						reg = dc.registrarFor("Change resolution");
						var registerResolution = new Act<DConsoleRegistrar, string, Size>(
							(registrar, text, res) => {
								registrar.register($"{text}: {res.width}x{res.height}", () => {
									if (log.isDebug()) log.debug($"Setting resolution to {res.width}x{res.height}");
									Screen.SetResolution(res.width, res.height, true);
								});
							}
						);

						registerResolution(
							reg, "Default resolution",
							Screen.currentResolution.mapVal(res => new Size(res.width, res.height))
						);

						foreach (var res in resolutions) {
							registerResolution(reg, "Set res to", res);
						}
					}
				};

				// initialize game specific stuff
				if (parseConfigsStage.immediateConfigs.gameCommon.init.initLORVARELConfigAtNthLevelLoad == 0) {
					// A value of 0 means the config subsystem is initialized during loading
					// instead of being deferred.
					if (log.isDebug()) log.debug("Trying to init LORVARELConfig at load.");
					parseConfigsStage.lorvarelCfgSubsystem.tryInit();
				}

				stageReporting.finish(InitStageName.ParsingGameConfig);

				ggLazyInstance = F.lazy(() => new GreedyGameInstance(new RealGreedyGameAgent(GreedyGame.Runtime.GreedyGameAgent.Instance)));
			}

			// Moves the controller mouse cursor onto the main scene's canvas before the screens
			// initialize.
			canvasRx.value = main.canvas;

			// Runs the remaining stages; cmcInScreens and ignoreBackPresses let the screens
			// control the cursor and back handling.
			yield return InitializationController.init(
				stageReporting, main, parseConfigsStage, analytics, analyticsSettings,
				ggLazyInstance, timing, log, main.canvasCamera,
				controllerMouseCursor, cmcInScreens, age, gender, ignoreBackPresses
			);

			stageReporting.start(InitStageName.GC);
			yield return null;
			GC.Collect();
			stageReporting.finish(InitStageName.GC);

			// Extra progress step after the last stage, showing the loaded text.
			loadProgress(texts.loaded.some());
			yield return null;

			timing.closeScope();

			// Unloads the scene that holds this loader. Only then is cmcInLoader set back to true,
			// so the cursor can return under the screens' control.
			var loaderScene = SceneManager.GetSceneByName(SRScenes.Loader.name);
			yield return SceneManager.UnloadSceneAsync(loaderScene);
			cmcInLoader.value = true;
			onFinish?.Invoke();
		}

		/// <summary>
		/// Config version requested for the game config. Every flavor other than Advanced and
		/// NonFkrs gets the FKRs version.
		/// </summary>
		static Option<CfgVer> gameCfgVer {
			get {
				switch (FKRsGeneratedBuildInfo.flavor) {
					case GameFlavor.Advanced: return new CfgVer("advanced-2").some();
					case GameFlavor.NonFkrs: return Option<CfgVer>.None;
					default: return new CfgVer("fkrs-4").some();
				}
			}
		}

		/// <summary>
		/// Loads the main scene additively while mapping its progress into the scene band of the
		/// slider and reporting 0%, threshold and 100% timing events.
		/// </summary>
		IEnumerator loadMain(LORVARELAnalytics analytics) {
			status.text = texts.loadingMainScene;
			yield return null;
			var startTime = Time.realtimeSinceStartup;
			// Elapsed time is measured from the start of this method, not from the total
			// stopwatch.
			Fn<Duration> elapsed = () => Duration.fromSeconds(Time.realtimeSinceStartup - startTime);
			progressEvent(0, elapsed(), analytics);
			var sceneLoading = SceneManager.LoadSceneAsync(mainScene.sceneName, LoadSceneMode.Additive);
			var progressEventIdx = 0;
			while (!sceneLoading.isDone) {
				// Inner loop so that several thresholds passed within one frame each report once,
				// in order.
				while (
					progressEventIdx < eventsOnProgress.Length
					&& sceneLoading.progress >= eventsOnProgress[progressEventIdx]
				) {
					progressEvent(
						Mathf.RoundToInt(eventsOnProgress[progressEventIdx] * 100),
						elapsed(), analytics
					);
					progressEventIdx++;
				}
				sceneLoadProgress(sceneLoading.progress);
				yield return null;
			}

			// Always reported after isDone, whether or not the 100% threshold fired inside the
			// loop.
			progressEvent(100, elapsed(), analytics);
		}

		/// <summary>
		/// Initializes the main scene's effects, audio player and rate-us component as the MiscInit
		/// stage.
		/// </summary>
		static IEnumerator mainLoaded(Main main, StageReporting<InitStageName> stageReporting) {
			stageReporting.start(InitStageName.MiscInit);
			yield return null;

			WaterSplash.init(main.splashGo, main.smokeGo);

			AudioPlayer.init(new AudioPlayer(main.audioBinding));

			main.rateUs.init();

			initGiftiz();
			stageReporting.finish(InitStageName.MiscInit);
		}

		[Serializable] struct InitStageText {
			public InitStageName stage;
			public string text;
		}

		/// <summary>
		/// Uses the text of the first stageTexts entry whose stage matches. It returns None when no
		/// entry matches, which leaves the status text unchanged.
		/// </summary>
		Option<string> stageNameToText(InitStageName name) =>
			texts.stageTexts.collectFirst(t => (t.stage == name).opt(t.text));

		[Serializable] struct Texts {
			public InitStageText[] stageTexts;
			public string startInitialization, loadingMainScene, loaded;
		}

		/// <summary>
		/// Values gathered in afterGeocoding and carried unchanged through the consent and age
		/// dialogs into initialize.
		/// </summary>
		struct InitData {
			public readonly Option<GeocodeResult> deviceGeocoding;
			public readonly LORVARELAnalytics analytics;
			public readonly Promise<Option<string>> experimentNameP;

			public InitData(
				Option<GeocodeResult> deviceGeocoding, LORVARELAnalytics analytics,
				Promise<Option<string>> experimentNameP
			) {
				this.deviceGeocoding = deviceGeocoding;
				this.analytics = analytics;
				this.experimentNameP = experimentNameP;
			}
		}

		static void initGiftiz() {
		}

		/// <summary>
		/// Keeps sceneLoadStart no greater than sceneLoadEnd, so sceneLoadRange is never negative.
		/// </summary>
		public void OnValidate() {
			sceneLoadStart = Math.Min(sceneLoadStart, sceneLoadEnd);
			sceneLoadEnd = Math.Max(sceneLoadStart, sceneLoadEnd);
		}
	}
}
