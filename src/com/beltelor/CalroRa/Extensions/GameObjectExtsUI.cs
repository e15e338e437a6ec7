using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class GameObjectExts {
    /// <summary>
    /// Clicks on the object, through its UIClickForwarder (added if missing).
    /// </summary>
    public static IObservable<Unit> uiClick(this GameObject go) => go.EnsureComponent<UIClickForwarder>().onClick;
  }
}
