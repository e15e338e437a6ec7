using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Components.MouseCursor {
  /// <summary>
  /// The pointer a game controller moves (TV devices). Init puts a copy of it on the current
  /// canvas, moves it when the canvas changes and shows it only while enabled is true.
  /// </summary>
  public class ControllerMouseCursor : MonoBehaviour {
    public class Init {
      public readonly IRxRef<bool> enabled = RxRef.a(false);
      public readonly ControllerMouseCursor cursor;

      public Init(ControllerMouseCursor prefab, IRxVal<Canvas> canvas, int sortingLayer) {
        cursor = Object.Instantiate(prefab);
        // Its own canvas draws the cursor above the canvas it sits on.
        var own = cursor.gameObject.EnsureComponent<Canvas>();
        own.overrideSorting = true;
        own.sortingLayerID = sortingLayer;
        canvas.subscribe(c => { if (c) cursor.transform.SetParent(c.transform, false); });
        enabled.subscribe(on => cursor.gameObject.SetActive(on));
      }
    }
  }
}
