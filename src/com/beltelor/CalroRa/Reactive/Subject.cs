using System.Collections.Generic;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Reactive {
  public interface ISubscription {
    /// <summary>
    /// False if it was not subscribed any more.
    /// </summary>
    bool unsubscribe();
  }

  public interface IObserver<in A> { void push(A value); }

  public interface IObservable<out A> {
    ISubscription subscribe(IObserver<A> observer);
    ISubscription subscribe(Act<A> onEvent) => subscribe(new ActObserver<A>(onEvent));
  }

  public class Subscription : ISubscription {
    /// <summary>
    /// One that was never subscribed to anything.
    /// </summary>
    public static readonly ISubscription empty = new Subscription(() => { });

    readonly System.Action onUnsubscribe;
    public bool isSubscribed { get; private set; } = true;
    public Subscription(System.Action onUnsubscribe) { this.onUnsubscribe = onUnsubscribe; }
    public bool unsubscribe() {
      if (!isSubscribed) return false;
      isSubscribed = false;
      onUnsubscribe();
      return true;
    }
  }

  class ActObserver<A> : IObserver<A> {
    readonly Act<A> onPush;
    public ActObserver(Act<A> onPush) { this.onPush = onPush; }
    public void push(A value) => onPush(value);
  }

  /// <summary>
  /// An observable that pushes to its subscribers whatever it is given.
  /// </summary>
  public class Subject<A> : Observable<A>, IObserver<A> {
    readonly List<IObserver<A>> observers = new List<IObserver<A>>();

    public void push(A value) {
      foreach (var o in observers.ToArray()) o.push(value);
    }

    public override ISubscription subscribe(IObserver<A> observer) {
      observers.Add(observer);
      return new Subscription(() => observers.Remove(observer));
    }
  }

  public static partial class Observable {
    public static ISubscription subscribe<A>(this IObservable<A> obs, Act<A> onEvent) =>
      obs.subscribe(new ActObserver<A>(onEvent));
  
    public static IObservable<B> map<A, B>(this IObservable<A> obs, Fn<A, B> mapper) =>
      new Observable<B>(observer => obs.subscribe(a => observer.push(mapper(a))));

    /// <summary>
    /// The events of both.
    /// </summary>
    public static IObservable<A> join<A>(this IObservable<A> obs, IObservable<A> other) =>
      new Observable<A>(observer => {
        var s1 = obs.subscribe(observer);
        var s2 = other.subscribe(observer);
        return new Subscription(() => { s1.unsubscribe(); s2.unsubscribe(); });
      });

    /// <summary>
    /// An event, then none until the duration has passed on the time scale.
    /// </summary>
    public static IObservable<A> onceEvery<A>(this IObservable<A> obs, Data.Duration duration, Concurrent.TimeScale timeScale) =>
      new Observable<A>(observer => {
        var next = float.MinValue;
        return obs.subscribe(a => {
          var now = Concurrent.TimeScaleExts.now(timeScale);
          if (now < next) return;
          next = now + duration.seconds;
          observer.push(a);
        });
      });

    /// <summary>
    /// The next event only.
    /// </summary>
    public static ISubscription subscribeForOneEvent<A>(this IObservable<A> obs, Act<A> onEvent) {
      ISubscription sub = null;
      var done = false;
      sub = obs.subscribe(a => {
        if (done) return;
        done = true;
        sub?.unsubscribe();
        onEvent(a);
      });
      if (done) sub.unsubscribe();
      return sub;
    }
  }
}
