using System.Collections.Generic;
using System.Linq;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Reactive {
  public static partial class RxVal {
    /// <summary>
    /// A value that never changes.
    /// </summary>
    public static IRxVal<A> cached<A>(A value) => RxRef.a(value);

    /// <summary>
    /// True while any of the values is the one searched for.
    /// </summary>
    public static IRxVal<bool> anyOf(IEnumerable<IRxVal<bool>> rxVals, bool searchFor = true) {
      var all = rxVals.ToArray();
      Fn<bool> any = () => all.Any(rx => rx.value == searchFor);
      var result = RxRef.a(any());
      foreach (var rx in all) rx.subscribe(_ => result.value = any());
      return result;
    }

    public static IRxVal<B> map<A, B>(this IRxVal<A> rx, Fn<A, B> mapper) {
      var result = RxRef.a(mapper(rx.value));
      rx.subscribe(a => result.value = mapper(a));
      return result;
    }

    /// <summary>
    /// Follows the value the function gives for the current one.
    /// </summary>
    public static IRxVal<B> flatMap<A, B>(this IRxVal<A> rx, Fn<A, IRxVal<B>> mapper) {
      var result = RxRef.a(mapper(rx.value).value);
      ISubscription inner = null;
      rx.subscribe(a => {
        inner?.unsubscribe();
        inner = mapper(a).subscribe(b => result.value = b);
      });
      return result;
    }
  }

  public static partial class Observable {
    /// <summary>
    /// Completes with the next event.
    /// </summary>
    public static Future<A> toFuture<A>(this IObservable<A> obs) {
      var future = Future<A>.async(out var promise);
      obs.subscribeForOneEvent(a => promise.tryComplete(a));
      return future;
    }
  }

  public static class SubscriptionExts {
    public static void Dispose(this ISubscription s) => s.unsubscribe();
  }
}
