using System.Collections.Generic;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.UI;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.MoreGames {
  /// <summary>
  /// The studio's other games, one place each from the x-promo config; a place's click opens its
  /// store page and is reported.
  /// </summary>
  public class LORVARELMoreGamesScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder back;
    [SerializeField, NotNull] Transform grid;
    [SerializeField, NotNull] GamePlaceBinding placeTemplate;
    [SerializeField, NotNull] ControllerScrollingGameObject controllerScrolling;
    [SerializeField, NotNull] CustomScrollRect customScrollRect;

    public class InitBase : DefaultScreen {
      readonly LORVARELMoreGamesScreen backing;
      readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> xPromoConfig;
      readonly ControllerScrollingGameObject.Init scrolling;
      /// <summary>
      /// Filled only once the x-promo config is ready; empty until then.
      /// </summary>
      public readonly List<GamePlaceBinding.Init> places = new List<GamePlaceBinding.Init>();

      public InitBase(
        LORVARELMoreGamesScreen backing, LORVARELAnalytics analytics,
        IDelayedInitSubsystem<TLPXPromoStatefulConfig> xPromoConfig, IObserver<ScreenEvent> eventStream,
        Camera canvasCamera, IRxVal<ScreenPosition> mouse
      ) : base(ScreensEnum.MoreGames) {
        this.backing = backing;
        this.xPromoConfig = xPromoConfig;
        // The template stays hidden; only its clones are shown.
        backing.placeTemplate.gameObject.SetActive(false);
        scrolling = new ControllerScrollingGameObject.Init(
          backing.controllerScrolling, canvasCamera, mouse, backing.customScrollRect.some()
        );
        // Back only pushes an event; whoever reads the stream decides where to go.
        backing.back.onClick.subscribe(_ => eventStream.push(ScreenEventBackClicked.default_));

        // Runs when the config arrives, which may be after construction, so the grid may start
        // empty.
        xPromoConfig.future.onComplete(config => {
          foreach (var game in config.demandXPromoGridButtonGameList().value) {
            var place = Object.Instantiate(backing.placeTemplate);
            // Passing false keeps the clone's local layout instead of its world position.
            place.transform.SetParent(backing.grid, false);
            place.gameObject.SetActive(true);
            var init = new GamePlaceBinding.Init(place, game);
            init.clicked.subscribe(_ => {
              // A click clears the game's new flag first, then reports both the link and the
              // install click.
              game.isNew.value = false;
              analytics.report(new AE_LinkClicked(game.gridButtonSettings.storeUrl));
              analytics.report(new AE_XPromo_Game(AE_XPromo_Game.Kind.ClickedInstall, game.gridButtonSettings.bundleIdentifier));
            });
            places.Add(init);
          }
        });
      }

      public override void onBecomeActive() {
        base.onBecomeActive();
        // tryInit runs on every activation, not only the first.
        xPromoConfig.tryInit();
        scrolling.setEnabled(true);
      }

      public override void disable() {
        // Scrolling stops before the base disables the screen, the reverse of activation.
        scrolling.setEnabled(false);
        base.disable();
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
