using System.Collections.Generic;
using System.Linq;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Concurrent {
  /// <summary>
  /// A value that arrives later, once, from its Promise. Listeners run when it arrives, on the
  /// thread that completes it (the frame loop's, for the futures here).
  /// </summary>
  public sealed partial class Future<A> {
    /// <summary>
    /// Never completes.
    /// </summary>
    public static readonly Future<A> unfulfilled = new Future<A>();

    Option<A> completed = Option<A>.None;
    List<Act<A>> listeners = new List<Act<A>>();

    Future() { }

    /// <summary>
    /// A future and the promise that completes it.
    /// </summary>
    public static Future<A> async(out Promise<A> promise) {
      var future = new Future<A>();
      promise = new Promise<A>(future);
      return future;
    }

    public Option<A> value => completed;

    public void onComplete(Act<A> action) {
      if (completed.isSome) action(completed.get);
      else if (this != unfulfilled) listeners.Add(action);
    }

    public Future<B> map<B>(Fn<A, B> mapper) {
      var future = Future<B>.async(out var promise);
      onComplete(a => promise.complete(mapper(a)));
      return future;
    }

    internal bool tryComplete(A a) {
      if (completed.isSome) return false;
      completed = F.some(a);
      var toRun = listeners;
      listeners = null;
      foreach (var listener in toRun) listener(a);
      return true;
    }

    public override string ToString() => $"Future({completed})";
  }

  public static partial class Future {
    /// <summary>
    /// Right with the first future to complete Right; once every one has completed Left, Left
    /// with collector over their Left values, in the order of the futures.
    /// </summary>
    public static Future<Either<C, B>> firstOfSuccessfulCollect<A, B, C>(
      IEnumerable<Future<Either<A, B>>> futures, Fn<IEnumerable<A>, C> collector
    ) {
      var all = futures.ToArray();
      var result = Future<Either<C, B>>.async(out var promise);
      var lefts = new A[all.Length];
      var pending = all.Length;
      if (pending == 0) promise.complete(Either<C, B>.Left(collector(lefts)));
      for (var i = 0; i < all.Length; i++) {
        var idx = i;
        all[i].onComplete(e => {
          if (e.isRight) promise.tryComplete(Either<C, B>.Right(e.rightValue.get));
          else {
            lefts[idx] = e.leftValue.get;
            if (--pending == 0) promise.tryComplete(Either<C, B>.Left(collector(lefts)));
          }
        });
      }
      return result;
    }
  }
}
