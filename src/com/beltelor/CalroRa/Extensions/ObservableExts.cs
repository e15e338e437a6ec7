using com.beltelor.CalroRa.Components.Forwarders;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace com.beltelor.CalroRa.Extensions {
  public static class ObservableExts {
    /// <summary>
    /// Subscribed until the game object is destroyed.
    /// </summary>
    public static ISubscription subscribeWhileAlive<A>(this IObservable<A> obs, GameObject go, Act<A> onEvent) {
      var sub = obs.subscribe(onEvent);
      go.EnsureComponent<OnDestroyForwarder>().onEvent.subscribe(_ => sub.unsubscribe());
      return sub;
    }

    /// <summary>
    /// Only the values that match.
    /// </summary>
    public static IObservable<A> filter<A>(this IObservable<A> obs, Fn<A, bool> predicate) =>
      new Observable<A>(observer => obs.subscribe(a => { if (predicate(a)) observer.push(a); }));

    /// <summary>
    /// The values of all of them.
    /// </summary>
    public static IObservable<A> joinAll<A>(this IObservable<A>[] observables) =>
      new Observable<A>(observer => {
        var subs = System.Array.ConvertAll(observables, o => o.subscribe(observer));
        return new Subscription(() => { foreach (var s in subs) s.unsubscribe(); });
      });
  }
}
