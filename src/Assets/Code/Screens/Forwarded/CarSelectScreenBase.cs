using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.UI;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using Code.Screens.Forwarded;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// The car select screen of a world; each game flavor's prefab makes its own Init. Its cars
  /// scroll by the controller's cursor while it is shown.
  /// </summary>
  public abstract class CarSelectScreenBase : ScreenBehaviour {
    /// <summary>
    /// Both fields go to the scrolling Init, which moves through the cars with the controller.
    /// </summary>
    [SerializeField, NotNull] ControllerScrollingGameObject controllerScrolling;
    [SerializeField, NotNull] CustomScrollRect customScrollRect;

    /// <summary>
    /// Each subclass builds its own Init; the fields above reach it only through the backing
    /// behaviour.
    /// </summary>
    public abstract Init createScreen(
      WorldModel world, IGameSpecificConfig config, Future<LORVARELAds> adsF, LORVARELAnalytics analytics,
      Option<CarUnlocksController> carUnlocksControllerOpt, Camera canvasCamera, IRxVal<ScreenPosition> mouse
    );

    public class Init : DefaultScreen {
      readonly CarSelectScreenBase backing;
      readonly ControllerScrollingGameObject.Init scrolling;

      public Init(CarSelectScreenBase backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse) : base(ScreensEnum.CarSelect) {
        this.backing = backing;
        // Scrolling is built once here; activation only switches it on and off.
        scrolling = new ControllerScrollingGameObject.Init(
          backing.controllerScrolling, canvasCamera, mouse, backing.customScrollRect.some()
        );
      }

      public override void onBecomeActive() {
        // The base activates first and scrolling is enabled after it, so it runs only while the
        // screen is active.
        base.onBecomeActive();
        scrolling.setEnabled(true);
      }

      public override void disable() {
        // Scrolling stops before the base disables the screen, the reverse of activation.
        scrolling.setEnabled(false);
        base.disable();
      }

      /// <summary>
      /// The screen's object is the backing behaviour's object.
      /// </summary>
      public override GameObject gameObject => backing.gameObject;
    }
  }
}
