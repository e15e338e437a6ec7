using System.Collections.Generic;

namespace com.beltelor.CalroRa.Reactive {
  /// <summary>
  /// A value that can be watched: a subscriber gets the current value at once, then every change.
  /// </summary>
  public interface IRxVal<out A> : IObservable<A> {
    A value { get; }
  }

  /// <summary>
  /// An IRxVal that can be set; setting an equal value pushes nothing.
  /// </summary>
  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  class RxRef<A> : IRxRef<A> {
    readonly Subject<A> changes = new Subject<A>();
    A current;

    public RxRef(A value) { current = value; }

    public A value {
      get => current;
      set {
        if (EqualityComparer<A>.Default.Equals(current, value)) return;
        current = value;
        changes.push(value);
      }
    }

    public ISubscription subscribe(IObserver<A> observer) {
      var sub = changes.subscribe(observer);
      observer.push(current);
      return sub;
    }
  }
}
