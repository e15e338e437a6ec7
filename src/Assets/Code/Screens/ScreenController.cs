using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Init;
using Assets.Code.Screens.Events;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// Shows one screen at a time: the one shown is disabled before the next becomes active. A back
  /// press (the Escape key, Android's back) goes to the current screen and, if it leaves it to us
  /// and its back button is on, becomes ScreenEventBackClicked.
  /// </summary>
  public class ScreenController {
    /// <summary>
    /// True while back presses must be ignored (an ad covering the game, ...).
    /// </summary>
    public delegate bool IgnoreBackClicks();

    public readonly ImmutableList<IScreen> screens;
    readonly GameFlavor flavor;
    readonly IgnoreBackClicks ignoreBackClicks;
    readonly IObserver<ScreenEvent> eventStream;

    readonly IRxRef<Option<IScreen>> _current = RxRef.a(Option<IScreen>.None);
    public IRxVal<Option<IScreen>> current => _current;
    readonly IRxRef<bool> _backButtonEnabled = RxRef.a(false);
    /// <summary>
    /// Whether the current screen shows a back button.
    /// </summary>
    public IRxVal<bool> backButtonEnabled => _backButtonEnabled;

    public ScreenController(
      IEnumerable<IScreen> screens, GameFlavor flavor, IgnoreBackClicks ignoreBackClicks,
      IObserver<ScreenEvent> eventStream
    ) {
      this.screens = screens.ToImmutableList();
      this.flavor = flavor;
      this.ignoreBackClicks = ignoreBackClicks;
      this.eventStream = eventStream;
      foreach (var s in this.screens) s.gameObject.SetActive(false);

      var escapeHeld = false;
      ASync.EveryFrame(() => {
        var held = Input.GetKey(KeyCode.Escape);
        if (held && !escapeHeld) back();
        escapeHeld = held;
        return true;
      });
    }

    public void show(IScreen screen) {
      foreach (var old in _current.value) old.disable();
      _current.value = screen.some();
      _backButtonEnabled.value = screen.backButtonEnabled(flavor);
      screen.onBecomeActive();
    }

    /// <summary>
    /// A back press, from the key or the back button.
    /// </summary>
    public void back() {
      if (ignoreBackClicks()) return;
      foreach (var screen in _current.value)
        if (screen.handleBack() && screen.backButtonEnabled(flavor))
          eventStream.push(ScreenEventBackClicked.default_);
    }
  }
}
