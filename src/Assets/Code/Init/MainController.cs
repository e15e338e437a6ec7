using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.AdNetworks;
using UnityEngine;
using PlayScreen = Assets.Code.Screens.PlayScreen.PlayScreen;

namespace Assets.Code.Init {
  public static class MainControllerFKRs {
    public static IEnumerator init(MainControllerInitArgs args, FKRsGameConfig config, DataForGameTypeFKR data) =>
      MainController.init(args, carSelect: false);
  }

  public static class MainControllerAdvanced {
    public static IEnumerator init(MainControllerInitArgs args, AdvancedMotoGameConfig config, DataForGameTypeAdvanced data) =>
      MainController.init(args, carSelect: false);
  }

  /// <summary>
  /// The Pony game picks its car before each level.
  /// </summary>
  public static class MainControllerPony {
    public static IEnumerator init(MainControllerInitArgs args, DataForGameTypePony data) =>
      MainController.init(args, carSelect: true);
  }

  /// <summary>
  /// The menus: start (asking to rate us when it is time) → world select → (car select) → the level
  /// and its finish → back to world select, or to the finished-all-levels screen after the last
  /// level; about, more games and no ads from their buttons. Ads and the LORVAREL config start at
  /// the level loads the config names; a finished level shows an interstitial.
  /// </summary>
  public class MainController {
    readonly MainControllerInitArgs args;
    readonly ScreenController screens;
    readonly Stack<IScreen> history = new Stack<IScreen>();
    readonly WorldSelectScreen.Init worldSelect;
    readonly StartScreen.Init start;
    readonly IScreen finishedAllLevels;
    uint levelLoads;
    bool playing;

    public static IEnumerator init(MainControllerInitArgs args, bool carSelect) {
      new MainController(args, carSelect);
      yield return null;
    }

    MainController(MainControllerInitArgs args, bool carSelect) {
      this.args = args;
      var c = args.common;
      var s = args.screens;
      var events = args.eventStream;
      var mouse = RxRef.a(default(ScreenPosition));

      start = new StartScreen.Init(
        s.start, args.xPromoConfig, c.gameData.logoUiPrefab, c.gameData.worlds[0].playIcon,
        args.mainLogoTextureReplacement.flatMap(t => t.fold(Future<Texture2D>.unfulfilled, Future.successful)),
        args.analytics, events
      );
      // Worlds open with the full-game purchase itself: unlockedAll also counts the console's
      // purchased-all toggle, and no console entry passes a purchase check.
      var worlds = c.mi.worlds(args.iap.purchaseState(c.gameData.gameIAPs.fullGame.skuForCurrentPlatform));
      worldSelect = new WorldSelectScreen.Init(s.worldSelect, worlds, c.canvasCamera, mouse);
      var about = new AboutScreen.Init(s.about, events, c.playerAge, args.dialogFactory);
      var noAds = new NoAdsScreen.Init(s.noAds);
      var moreGames = new TryMoreGamesLORVARELModule.Init(
        c.gameData.tryMoreGamesLORVARELModule, args.analytics, args.xPromoConfig, events, c.canvasCamera, mouse,
        Option<Sounds.SoundInfo>.None
      );
      // The module's screens are clones: they go beside the other screens, into the main scene.
      foreach (var screen in moreGames.screens) screen.gameObject.transform.SetParent(s.start.transform.parent, false);
      finishedAllLevels = moreGames.finishedAllLevels;
      screens = new ScreenController(
        ImmutableList.Create<IScreen>(start, worldSelect, about, noAds).AddRange(moreGames.screens),
        FKRsGeneratedBuildInfo.flavor, () => playing || args.ignoreBackClicks(), events
      );

      start.start.onClick.subscribe(_ => show(worldSelect));
      args.xPromoConfig.future.onComplete(x => start.setTLPXPromoVisible(!x.apps.IsEmpty));
      var chosenWorld = Option<WorldModel>.None;
      worldSelect.worldClick.subscribe(world => {
        if (!world.unlocked.value) return;
        if (!carSelect) { play(world); return; }
        chosenWorld = world.some();
        show(s.carSelect.createScreen(world, null, args.ads.future, args.analytics, Option<global::Code.Screens.Forwarded.CarUnlocksController>.None, c.canvasCamera, mouse));
      });
      s.carSelectPlay.onClick.subscribe(_ => { foreach (var w in chosenWorld) play(w); });
      s.aboutButton.onClick.subscribe(_ => show(about));
      s.noAdsButton.onClick.subscribe(_ => show(noAds));
      noAds.buyClicked.subscribe(_ => args.iap.purchase(c.gameData.gameIAPs.noAds.skuForCurrentPlatform));
      noAds.closeClicked.subscribe(_ => back());
      worldSelect.buyAllContent.onClick.subscribe(_ => args.iap.purchase(c.gameData.gameIAPs.fullGame.skuForCurrentPlatform));
      args.noAdsDisabled.onComplete(_ => worldSelect.disableNoAds());

      events.subscribe(e => {
        if (e is ScreenEventBackClicked) back();
        else if (e is ScreenEventMoreGamesClicked) show(moreGames.moreGamesScreen);
        else if (e is ScreenEventFinishedAllLevelsContinue) screens.show(worldSelect);
      });

      c.backgroundAudio.clip = c.gameData.backgroundAudio;
      c.backgroundAudio.volume = c.gameData.backgroundAudioVolume;
      c.backgroundAudio.loop = true;
      inMenus(true);
      screens.show(start);
      args.rateUs.show(false);
    }

    void show(IScreen screen) {
      foreach (var current in screens.current.value) history.Push(current);
      screens.show(screen);
    }

    void back() {
      if (history.Count > 0) screens.show(history.Pop());
    }

    /// <summary>
    /// The menus' background, terrain and audio are on only while no level runs.
    /// </summary>
    void inMenus(bool on) {
      var c = args.common;
      if (c.mainBg) c.mainBg.SetActive(on);
      if (c.menuTerrain) c.menuTerrain.SetActive(on);
      if (on) c.backgroundAudio.Play(); else c.backgroundAudio.Stop();
    }

    void play(WorldModel world) {
      var c = args.common;
      levelLoads++;
      if (levelLoads == args.gameConfigCommon.init.initLORVARELConfigAtNthLevelLoad) args.lorvarelConfig.tryInit();
      if (levelLoads == args.gameConfigCommon.init.initLORVARELAdsAtNthLevelLoad) args.ads.tryInit();

      playing = true;
      foreach (var current in screens.current.value) current.disable();
      inMenus(false);
      var levelNumber = c.mi.nextLevel(world);
      var level = PlayScreen.init(c.gameData.worlds[world.index], levelNumber, defaultCar(world));
      var finishedAll = false;
      level.onFinished.subscribe(_ => {
        var lastUnfinished = !c.mi.allLevelsFinished;
        c.mi.levelFinished(world, levelNumber);
        finishedAll = lastUnfinished && c.mi.allLevelsFinished;
        if (!args.iap.purchaseState(c.gameData.gameIAPs.noAds.skuForCurrentPlatform).value)
          foreach (var ads in args.ads.future.value) ads.showInterstitial(_ => { });
      });
      level.onBack.subscribe(_ => {
        // Back is ignored until the next frame, so the press that left the level does not also
        // leave world select.
        ASync.EveryFrame(() => { playing = false; return false; });
        inMenus(true);
        history.Clear();
        history.Push(start);
        // Leaving the game's last unfinished level tells that all are finished; its continue goes
        // to world select.
        screens.show(finishedAll ? finishedAllLevels : worldSelect);
      });
    }

    Cars.CarBinding defaultCar(WorldModel world) {
      var data = args.common.gameData;
      return data.defaultCarsType == DataForGameType.DefaultCarsType.ADDITIONAL_ONLY
        ? data.additionalDefaultCars[0]
        : data.worlds[world.index].cars[0];
    }
  }
}
