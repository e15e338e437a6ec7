/*
 * Wraps a subscribe function as an observable; each subscribe passes the observer to that function
 * and returns its subscription.
 */
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Reactive {
  /// <summary>
  /// An observable made from its subscribe function.
  /// </summary>
  public class Observable<A> : IObservable<A> {
    readonly Fn<IObserver<A>, ISubscription> onSubscribe;
    /// <summary>
    /// Leaves the function unset, for subclasses that override subscribe.
    /// </summary>
    protected Observable() { }
    public Observable(Fn<IObserver<A>, ISubscription> onSubscribe) { this.onSubscribe = onSubscribe; }
    public virtual ISubscription subscribe(IObserver<A> observer) => onSubscribe(observer);
  }
}
