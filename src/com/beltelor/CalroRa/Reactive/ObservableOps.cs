using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Reactive {
  public static partial class ObservableExts {
    /// <summary>Only the values that match.</summary>
    public static IObservable<A> filter<A>(this IObservable<A> obs, Fn<A, bool> predicate) =>
      new Observable<A>(observer => obs.subscribe(a => { if (predicate(a)) observer.push(a); }));
  }

  /// <summary>An observable made from its subscribe function.</summary>
  class Observable<A> : IObservable<A> {
    readonly Fn<IObserver<A>, ISubscription> onSubscribe;
    public Observable(Fn<IObserver<A>, ISubscription> onSubscribe) { this.onSubscribe = onSubscribe; }
    public ISubscription subscribe(IObserver<A> observer) => onSubscribe(observer);
  }
}
