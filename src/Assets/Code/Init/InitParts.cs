using System.Collections.Immutable;
using System.Linq;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Utilities;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.AdditionalButtonsPanel;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Components.OfferwallButtonPositions;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// The game's models: its worlds and how far the player got in each, and purchases.
  /// </summary>
  public class ModelsInitPart {
    /// <summary>
    /// True once anything was bought: the whole game or, for some games, a pack.
    /// </summary>
    public readonly IRxVal<bool> somethingEverPurchased;
    /// <summary>
    /// Levels finished in each world, kept across runs.
    /// </summary>
    readonly ImmutableArray<IRxRef<int>> levelsDone;
    readonly DataForGameType gameData;

    public ModelsInitPart(
      DataForGameType gameData, ITLPIAB iab, IRxVal<bool> somethingEverPurchased,
      LORVARELAnalytics analytics, ITiming timing
    ) {
      this.gameData = gameData;
      this.somethingEverPurchased = somethingEverPurchased;
      levelsDone = gameData.worlds
        .Select((w, i) => PrefVal.player.integer($"world-{i}-levels-done", 0).toRxRef()).ToImmutableArray();
    }

    /// <summary>
    /// The worlds: the first is open; each other opens when the one before is finished, or always, or
    /// while the full game is bought.
    /// </summary>
    public ImmutableArray<WorldModel> worlds(IRxVal<bool> fullGamePurchased) =>
      gameData.worlds.Select((w, i) => new WorldModel(i, i == 0 || w.alwaysUnlocked
        ? RxVal.cached(true)
        : RxVal.anyOf(new[] {
          fullGamePurchased, levelsDone[i - 1].map(done => done >= gameData.worlds[i - 1].numberOfLevels)
        })
      )).ToImmutableArray();

    /// <summary>
    /// True once every level of every world is finished.
    /// </summary>
    public bool allLevelsFinished => !gameData.worlds.Where((w, i) => levelsDone[i].value < w.numberOfLevels).Any();

    /// <summary>
    /// The level after the last one finished; level 1 again once all are.
    /// </summary>
    public LevelNumber nextLevel(WorldModel world) {
      var done = levelsDone[world.index].value;
      return new LevelNumber(done < gameData.worlds[world.index].numberOfLevels ? done + 1 : 1);
    }

    public void levelFinished(WorldModel world, LevelNumber level) {
      var pref = levelsDone[world.index];
      if (level.value > pref.value) pref.value = level.value;
    }
  }

  public static class PurchasesInitPart {
    /// <summary>
    /// Billing starts on the devices that have a store; elsewhere it is left off.
    /// </summary>
    public static Option<TLPIAB.InitData> iabOptions() =>
      (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        .opt(() => new TLPIAB.InitData());
  }

  /// <summary>
  /// What the loading gives every main controller.
  /// </summary>
  public class MainControllerCommonArgs {
    public readonly StageReporting<InitStageName> stageReporting;
    public readonly DataForGameType gameData;
    public readonly GameObject mainBg, menuTerrain;
    public readonly AudioSource backgroundAudio;
    public readonly ModelsInitPart mi;
    public readonly Camera canvasCamera;
    public readonly ControllerMouseCursor.Init controllerMouseCursor;
    public readonly IRxRef<bool> cmcInScreens;
    public readonly Age playerAge;
    public readonly Transform gyroBackgroundParent;

    public MainControllerCommonArgs(
      StageReporting<InitStageName> stageReporting, DataForGameType gameData, GameObject mainBg,
      GameObject menuTerrain, AudioSource backgroundAudio, ModelsInitPart mi, Camera canvasCamera,
      ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens, Age playerAge,
      Transform gyroBackgroundParent
    ) {
      this.stageReporting = stageReporting;
      this.gameData = gameData;
      this.mainBg = mainBg;
      this.menuTerrain = menuTerrain;
      this.backgroundAudio = backgroundAudio;
      this.mi = mi;
      this.canvasCamera = canvasCamera;
      this.controllerMouseCursor = controllerMouseCursor;
      this.cmcInScreens = cmcInScreens;
      this.playerAge = playerAge;
      this.gyroBackgroundParent = gyroBackgroundParent;
    }
  }

  /// <summary>
  /// What InitializationController hands the flavor's main controller.
  /// </summary>
  public class MainControllerInitArgs {
    public readonly MainScreens screens;
    public readonly ITLPIAB iap;
    public readonly RateUs rateUs;
    public readonly AdditionalButtonsPanel additionalButtonsPanel;
    public readonly OfferwallButtonPositions offerwallButtonPositions;
    public readonly IRxVal<bool> unlockedAll;
    public readonly LORVARELAnalytics analytics;
    public readonly IDelayedInitSubsystem<LORVARELAds> ads;
    public readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    public readonly GameConfigCommon gameConfigCommon;
    public readonly DialogFactory dialogFactory;
    public readonly Future<Unit> noAdsDisabled;
    public readonly Future<Option<Texture2D>> mainLogoTextureReplacement;
    public readonly Option<GreedyGameLORVARELManager> ggManager;
    public readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> xPromoConfig;
    public readonly AudioClip coinCollectSound;
    public readonly Subject<ScreenEvent> eventStream;
    public readonly MainControllerCommonArgs common;
    public readonly ScreenController.IgnoreBackClicks ignoreBackClicks;

    public MainControllerInitArgs(
      MainScreens screens, ITLPIAB iap, RateUs rateUs, AdditionalButtonsPanel additionalButtonsPanel,
      OfferwallButtonPositions offerwallButtonPositions, IRxVal<bool> unlockedAll, LORVARELAnalytics analytics,
      IDelayedInitSubsystem<LORVARELAds> ads, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig,
      GameConfigCommon gameConfigCommon, DialogFactory dialogFactory, Future<Unit> noAdsDisabled,
      Future<Option<Texture2D>> mainLogoTextureReplacement, Option<GreedyGameLORVARELManager> ggManager,
      IDelayedInitSubsystem<TLPXPromoStatefulConfig> xPromoConfig, AudioClip coinCollectSound,
      Subject<ScreenEvent> eventStream, MainControllerCommonArgs common,
      ScreenController.IgnoreBackClicks ignoreBackClicks
    ) {
      this.screens = screens;
      this.iap = iap;
      this.rateUs = rateUs;
      this.additionalButtonsPanel = additionalButtonsPanel;
      this.offerwallButtonPositions = offerwallButtonPositions;
      this.unlockedAll = unlockedAll;
      this.analytics = analytics;
      this.ads = ads;
      this.lorvarelConfig = lorvarelConfig;
      this.gameConfigCommon = gameConfigCommon;
      this.dialogFactory = dialogFactory;
      this.noAdsDisabled = noAdsDisabled;
      this.mainLogoTextureReplacement = mainLogoTextureReplacement;
      this.ggManager = ggManager;
      this.xPromoConfig = xPromoConfig;
      this.coinCollectSound = coinCollectSound;
      this.eventStream = eventStream;
      this.common = common;
      this.ignoreBackClicks = ignoreBackClicks;
    }
  }
}
