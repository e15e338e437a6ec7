/*
 * Runs game startup as a Unity coroutine split into reported stages: it builds the core game
 * object with purchases and analytics, derives purchase-state flags and the models, optionally
 * creates ggManager, sets up ads, and then hands everything to one flavour-specific main
 * controller. Each stage is wrapped in stageReporting.start and finish, and the yield return null
 * after a start lets a frame pass before that stage's work runs. Debug-console entries are
 * attached to DConsole.instance.onShow, so they are added each time the console opens. The closing
 * switch yields the chosen controller's init, so this coroutine ends only after that nested
 * coroutine does.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Controllers.Ads;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.AdditionalButtonsPanel;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Components.OfferwallButtonPositions;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.CalroRa.Collection;
using com.beltelor.CalroRa.Collection.Immutable;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Platform;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Utilities;
using UnityEngine;

namespace Assets.Code.Init {
  public static class InitializationController {
    /// <summary>
    /// Expects configs that are already parsed; the returned enumerator has to be driven by a
    /// coroutine runner, because the frame yields and the nested controller init only advance when
    /// it is stepped.
    /// </summary>
    public static IEnumerator init(
      StageReporting<InitStageName> stageReporting,
      Main main,
      LORVARELGameLoader.IParseConfigsStageResult<GameConfigCommon, IImmediateConfig> parseConfigsStage,
      LORVARELAnalytics analytics,
      LORVARELAnalyticsSettings analyticsSettings,
      LazyVal<GreedyGameInstance> ggLazyInstance,
      ITiming timing,
      ILog log,
      Camera canvasCamera,
      ControllerMouseCursor.Init controllerMouseCursor,
      IRxRef<bool> cmcInScreens,
      Age playerAge,
      Gender gender,
      ScreenController.IgnoreBackClicks ignoreBackClicks
    ) {
      var gameData = main.gameData;
      var packageManager = PlatformPackageManager.packageManager;

      stageReporting.start(InitStageName.InitLORVARELGame);
      yield return null;
      // Collects the current-platform SKU of every IAP in the game data, so tlpgame is created
      // knowing the full product list.
      var skus = gameData.allIAPs().Select(iap => iap.iap.skuForCurrentPlatform).ToImmutableArray();

      var lorvarelConfig = parseConfigsStage.lorvarelCfgSubsystem;
      var tlpgame = initLORVARELGame(lorvarelConfig.future, analytics, analyticsSettings, timing, skus);

      // Persisted per-player flag that starts as true; it is read while the xpromo config is
      // mapped and cleared once that future completes, so later launches pass false into the
      // button settings.
      var firstXPromoInit = PrefVal.player.boolean("firstXPromoLoad", defaultValue: true);
      // Turns the stateless xpromo config into a stateful one and drops apps that are already
      // installed; for example, if three apps are listed and one is installed, the grid gets two
      // buttons.
      var lorvarelXPromoConfig = parseConfigsStage.lorvarelXPromoCfgSubsystem.map("TLPXPromoStateful", statelessConfig =>
        new TLPXPromoStatefulConfig(
          statelessConfig.apps.Select(statelessButtonSettings =>
            new XPromoGridButtonStatefulSettings(statelessButtonSettings, firstXPromoInit.value)
          ).Where(buttonSettings =>
            !packageManager.hasAppInstalled(buttonSettings.gridButtonSettings.bundleIdentifier)
          ).ToImmutableArray(),
          statelessConfig.shared
        ).some()
      );
      lorvarelXPromoConfig.future.onComplete(_ => firstXPromoInit.value = false);

      initChartboost();

      stageReporting.finish(InitStageName.InitLORVARELGame);


      // init models
      stageReporting.start(InitStageName.ModelsInit);
      yield return null;

      // A build with ALL_CONTENT_UNLOCKED pins this to true; otherwise it is backed by the
      // "purchased-all" pref, which the console toggle below can flip at runtime.
      IRxRef<bool> purchasedAll = Defines.ALL_CONTENT_UNLOCKED
        ? RxRef.a(true)
        : PrefVal.player.boolean("purchased-all", default(bool)).toRxRef();
      var fullGamePurchased = tlpgame.iab.purchaseState(gameData.gameIAPs.fullGame.skuForCurrentPlatform);
      // True when either the pref flag or the full-game purchase state is true.
      var unlockedAll = RxVal.anyOf(SList4.create<IRxVal<bool>>(purchasedAll, fullGamePurchased));
      // Starts as a one-element sequence holding unlockedAll; for FKR game data each coin pack's
      // everBeenPurchased is appended, so with three coin packs the sequence holds four values and
      // any true one makes the combined value true.
      var additionalSomethingEverPurchased = unlockedAll.Yield();
      // The option holds at most one value, so this loop runs once for FKR game data and not at
      // all otherwise.
      foreach (var fkr in F.opt(main.gameData as DataForGameTypeFKR)) {
        additionalSomethingEverPurchased = additionalSomethingEverPurchased.Concat(
          fkr.currencyModule.buyCoins.Select(iap => tlpgame.iab.getPurchase(iap.skuForCurrentPlatform).everBeenPurchased)
        );
      }
      var additionalSomethingEverPurchasedRx = RxVal.anyOf(additionalSomethingEverPurchased);

      var mc = new ModelsInitPart(
        gameData, tlpgame.iab, additionalSomethingEverPurchasedRx, tlpgame.analytics, timing
      );

      // && binds tighter than ||, so the editor always gets a manager when the part is on, while a
      // device needs Android, native ads enabled in config and no purchase yet;
      // somethingEverPurchased is read only once here, so a later purchase does not remove an
      // existing manager.
      var ggManager = Parts.greedygame && (
                        Application.isEditor || 
                        Application.platform == RuntimePlatform.Android && 
                        parseConfigsStage.immediateConfigs.gameCommon.nativeAdsEnabled && 
                        !mc.somethingEverPurchased.value
                      )

                      ? new GreedyGameLORVARELManager(ggLazyInstance.get, main.gameData.greedyGame).some()
                      : F.none<GreedyGameLORVARELManager>();
      if (log.isDebug()) log.debug($"{nameof(GreedyGameLORVARELManager)}: {ggManager}");

      // The registered closures read purchasedAll, somethingEverPurchased and ggManager when the
      // console asks for them, so the console shows current values.
      DConsole.instance.onShow += dc => {
        var registry = dc.registrarFor(nameof(InitializationController));
        registry.registerToggle(nameof(purchasedAll), purchasedAll);
        registry.register(nameof(mc.somethingEverPurchased), () => mc.somethingEverPurchased);
        registry.register(nameof(ggManager), () => ggManager);
      };

      var dialogFactory = new DialogFactory(main.canvasForeground, main.gameData.gamePrefabs.dialogPrefab);
      registerToDConsole(main, log, dialogFactory);

      stageReporting.finish(InitStageName.ModelsInit);

      // init lorvarel ads after config is loaded
      stageReporting.start(InitStageName.LORVARELAdsInit);
      // In the editor an editor-specific ads implementation is passed that shows its output
      // through dialogFactory; elsewhere that option is empty.
      var ads = parseConfigsStage.initLORVARELAds(
        tlpgame, timing.some(), 
        Application.isEditor.opt<LORVARELAds>(() => new GameEditorLORVARELAds(dialogFactory)),
        new AdTargetingData(gender.some(), playerAge.some()), log, tlpgame.analytics
      );

      var gameConfigCommon = parseConfigsStage.immediateConfigs.gameCommon;
      var gameConfig = parseConfigsStage.immediateConfigs.game;

      // A value of 0 asks for ads to be initialised during load; any other value leaves tryInit
      // uncalled here.
      if (gameConfigCommon.init.initLORVARELAdsAtNthLevelLoad == 0) {
        if (log.isDebug()) log.debug("Trying to init LORVARELAds at load");
        ads.tryInit();
      }
      stageReporting.finish(InitStageName.LORVARELAdsInit);
      // Only for builds with the ads part enabled does this depend on the ads future, giving unit
      // when the loaded ads object has suicided set; without that part it is already completed.
      var noAdsDisabled = Parts.tlpgame_ads
        ? ads.future.flatMap(a => a.suicided.opt(F.unit).toFuture()) 
        : Future.successful(F.unit);

      // Without ggManager there is no replacement logo texture.
      var mainLogoTextureReplacement = ggManager.map(ggm => ggm.mainLogoF).extract();

      // One subject is created here and passed to the main controller, so screen events are
      // published and observed through the same stream.
      var eventStream = new Subject<ScreenEvent>();

      var mainControllerInitArgs = new MainControllerInitArgs(
        screens: main.screens,
        iap: tlpgame.iab,
        rateUs: main.rateUs,
        additionalButtonsPanel: main.additionalButtonsPanel,
        offerwallButtonPositions: main.offerwallButtonPositions,
        unlockedAll: unlockedAll,
        analytics: tlpgame.analytics,
        ads: ads,
        lorvarelConfig: lorvarelConfig,
        gameConfigCommon: gameConfigCommon,
        dialogFactory: dialogFactory,
        noAdsDisabled: noAdsDisabled,
        mainLogoTextureReplacement: mainLogoTextureReplacement,
        ggManager: ggManager,
        xPromoConfig: lorvarelXPromoConfig,
        coinCollectSound: main.coinCollectSound,
        eventStream: eventStream,
        common: new MainControllerCommonArgs(
          stageReporting: stageReporting,
          gameData: gameData,
          mainBg: main.background,
          menuTerrain: main.menuTerrain,
          backgroundAudio: main.backgroundAudio,
          mi: mc,
          canvasCamera: canvasCamera,
          controllerMouseCursor: controllerMouseCursor,
          cmcInScreens: cmcInScreens,
          playerAge: playerAge,
          gyroBackgroundParent: main.gyroBackgroundParent
        ),
        ignoreBackClicks: ignoreBackClicks
      );

      // Advanced and NonFkrs have their own controllers, and every other flavour falls through to
      // the FKRs controller; each branch casts the shared config and game data to the concrete
      // type of its flavour, so these must match the build flavour.
      switch (FKRsGeneratedBuildInfo.flavor) {
        case GameFlavor.Advanced:
          yield return MainControllerAdvanced.init(
            mainControllerInitArgs,
            gameConfig.cast<IImmediateConfig>().to<AdvancedMotoGameConfig>(),
            main.gameData.cast<DataForGameType>().to<DataForGameTypeAdvanced>()
          );
          break;
        case GameFlavor.NonFkrs:
          yield return MainControllerPony.init(
            mainControllerInitArgs,
            main.gameData.cast<DataForGameType>().to<DataForGameTypePony>()
          );
          break;
        default:
          yield return MainControllerFKRs.init(
            mainControllerInitArgs,
            gameConfig.cast<IImmediateConfig>().to<FKRsGameConfig>(),
            main.gameData.cast<DataForGameType>().to<DataForGameTypeFKR>()
          );
          break;
      }
    }

    /// <summary>
    /// Adds console buttons that exercise the dialog system: showing the rate-us popup, a short
    /// info dialog and a five-step chained dialog.
    /// </summary>
    private static void registerToDConsole(Main main, ILog log, DialogFactory dialogFactory) {
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor(nameof(DialogFactory));
        registrar.register($"Show {nameof(RateUs)}", () => main.rateUs.show(true));
        registrar.register("Short info dialog",
          () => dialogFactory.createShortInfo("Works fine!", "Close", ModalDialog.ButtonColor.ORANGE)
        );
        registrar.register("Chained dialog", () => {
          // The steps are defined from last to first so each lambda can already refer to the step
          // its Next button opens.
          Action<string> step5 = input => ModalDialog.run(
            "Step 5\n\n" + input,
            new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.GREEN).thiz().t<ModalDialog.ButtonData>(),
            dialogFactory.pool
          );
          // Step 4 is the only input dialog; its Next button logs the entered text and passes it
          // to step 5, which shows it below its title.
          Action step4 = () => ModalInputDialog.runInput("Step 4", "Input things",
            F.these(
              new ModalInputDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
              new ModalInputDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN,
                input => new ModalDialog.BA_Code(() => {
                  log.debug($"Dialog input: {input}");
                  step5(input);
                }))
            ),
            dialogFactory.pool
          );
          Action step3 = () => ModalDialog.run("Step 3",
            F.these(
              new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
              new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step4))
            ),
            dialogFactory.pool
          );
          Action step2 = () => ModalDialog.run("Step 2",
            F.these(
              new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
              new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step3))
            ),
            dialogFactory.pool
          );

          // Step 1 is shown right away; Close on any step ends the chain, and Next moves to the
          // following step.
          ModalDialog.run("Step 1",
            F.these(
              new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
              new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step2))
            ),
            dialogFactory.pool
          );
        });
      };
    }

    /// <summary>
    /// Builds the core game object from the config future, purchase options, analytics and SKUs,
    /// and publishes its analytics for trigger-based events.
    /// </summary>
    private static com.beltelor.LORVARELGame.LORVARELGame initLORVARELGame(
      Future<LORVARELConfig> lorvarelConfig,
      LORVARELAnalytics analytics, LORVARELAnalyticsSettings analyticsSettings,
      ITiming timing,
      ImmutableArray<string> skus
    ) {
      // When iabOptions is empty, the DoNotInitializeInitData instance is passed, so purchases are
      // not initialised.
      var purchase = PurchasesInitPart.iabOptions().getOrElse(TLPIAB.DoNotInitializeInitData.instance);
      var tlpgame = new com.beltelor.LORVARELGame.LORVARELGame(
        false,
        lorvarelConfig,
        purchase,
        analytics, analyticsSettings,
        skus, timing.some()
      );

      // Sets the static analytics used by AnalyticsOnTrigger to this instance; triggers need this
      // assignment before they fire.
      AnalyticsOnTrigger.analytics = tlpgame.analytics;
      return tlpgame;
    }

    private static void initChartboost() {
    }
  }
}
