using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  public static class RxValExts {
    /// <summary>
    /// Subscribed until the game object is destroyed; for values, as for observables.
    /// </summary>
    public static ISubscription subscribeWhileAlive<A>(this IRxVal<A> rx, GameObject go, Act<A> onEvent) =>
      ObservableExts.subscribeWhileAlive(rx, go, onEvent);
  }
}
