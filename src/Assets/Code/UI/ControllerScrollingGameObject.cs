using System;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  /// <summary>
  /// Scrolls a scroll area while the controller's cursor rests near its left or right screen
  /// edge, for players without touch.
  /// </summary>
  public class ControllerScrollingGameObject : MonoBehaviour {
    /// <summary>
    /// Part of the screen width, from each side, where the cursor scrolls.
    /// </summary>
    [SerializeField] float edge = 0.1f;
    /// <summary>
    /// Scroll positions per second.
    /// </summary>
    [SerializeField] float speed = 0.5f;

    public class Init : IDisposable {
      readonly ControllerScrollingGameObject backing;
      readonly IRxVal<ScreenPosition> mouse;
      readonly Option<CustomScrollRect> scrollRect;
      bool enabled, disposed;

      public Init(
        ControllerScrollingGameObject backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
        Option<CustomScrollRect> scrollRect
      ) {
        this.backing = backing;
        this.mouse = mouse;
        this.scrollRect = scrollRect;
        backing.onUpdate += update;
      }

      public void setEnabled(bool enabled) => this.enabled = enabled;

      void update() {
        if (!enabled || disposed) return;
        var x = mouse.value.value.x / Screen.width;
        var direction = x < backing.edge ? -1 : x > 1 - backing.edge ? 1 : 0;
        if (direction == 0) return;
        foreach (var rect in scrollRect)
          rect.horizontalNormalizedPosition += direction * backing.speed * Time.deltaTime;
      }

      public void Dispose() {
        disposed = true;
        backing.onUpdate -= update;
      }
    }

    event Action onUpdate;
    void Update() => onUpdate?.Invoke();
  }
}
