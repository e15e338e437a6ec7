using Assets.Code.Init;
using Assets.Code.Screens.enums;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// The scene object a screen's Init is built on.
  /// </summary>
  public abstract class ScreenBehaviour : MonoBehaviour { }

  /// <summary>
  /// A screen the ScreenController shows, one at a time.
  /// </summary>
  public interface IScreen {
    GameObject gameObject { get; }
    void onBecomeActive();
    void disable();
    /// <summary>
    /// Handles a back press; true leaves it to the controller.
    /// </summary>
    bool handleBack();
    bool backButtonEnabled(GameFlavor flavor);
  }

  /// <summary>
  /// Shown by turning its object on, left by turning it off; back goes back.
  /// </summary>
  public abstract class DefaultScreen : IScreen {
    public ScreensEnum screen { get; }
    protected DefaultScreen(ScreensEnum screen) { this.screen = screen; }

    public abstract GameObject gameObject { get; }
    public virtual void onBecomeActive() => gameObject.SetActive(true);
    public virtual void disable() => gameObject.SetActive(false);
    public virtual bool handleBack() => true;
    public virtual bool backButtonEnabled(GameFlavor flavor) => true;
    public override string ToString() => $"{GetType().Name}({screen})";
  }

  /// <summary>
  /// The first screen: play starts the game.
  /// </summary>
  public interface IStartScreen : IScreen { }

  public interface IHasBuyWholeGameButton { }
}
