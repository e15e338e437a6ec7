using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;

namespace com.beltelor.CalroRa.Concurrent {
  public sealed partial class Future<A> {
    /// <summary>
    /// The body gets the promise and the future it completes.
    /// </summary>
    public static Future<A> async(Act<Promise<A>, Future<A>> body) {
      var future = async(out var promise);
      body(promise, future);
      return future;
    }

    public static Future<A> async(Act<Promise<A>> body) => async((p, _) => body(p));

    public Future<B> flatMap<B>(Fn<A, Future<B>> mapper) {
      var future = Future<B>.async(out var promise);
      onComplete(a => mapper(a).onComplete(b => promise.complete(b)));
      return future;
    }

    /// <summary>
    /// None until complete.
    /// </summary>
    public IRxVal<Option<A>> toRxVal() {
      var rx = RxRef.a(value);
      onComplete(a => rx.value = F.some(a));
      return rx;
    }

    /// <summary>
    /// Left with the duration when it is not complete by then; the value otherwise.
    /// </summary>
    public Future<Either<Duration, A>> timeout(Duration duration, ITimeContext timeContext = null) {
      var future = Future<Either<Duration, A>>.async(out var promise);
      onComplete(a => promise.tryComplete(Either<Duration, A>.Right(a)));
      TimeContext.orDefault(timeContext).after(duration, () => promise.tryComplete(Either<Duration, A>.Left(duration)), "timeout");
      return future;
    }
  }

  public static partial class Future {
    public static void onFailure<A, B>(this Future<Either<A, B>> future, Act<A> onLeft) =>
      future.onComplete(e => { foreach (var a in e.leftValue) onLeft(a); });

    /// <summary>
    /// Completed with the value if there is one; never otherwise.
    /// </summary>
    public static Future<A> toFuture<A>(this Option<A> opt) => opt.fold(Future<A>.unfulfilled, Future<A>.successful);
  }

  public partial interface ITimeContext {
    Duration passedSinceStartup => Duration.fromSeconds(UnityEngine.Time.time);

    /// <summary>
    /// Runs the action once, when the duration has passed.
    /// </summary>
    void after(Duration duration, System.Action act, string name) => every(duration, () => { act(); return false; }, name);
  }

  public partial class TimeContext {
    public Duration passedSinceStartup => Duration.fromSeconds(timeScale.now());
  }
}
