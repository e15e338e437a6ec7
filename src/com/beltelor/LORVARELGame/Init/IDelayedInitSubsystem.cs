using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>
  /// A part of the game that starts when first asked to (tryInit) rather than at load; future
  /// completes once it is up.
  /// </summary>
  public interface IDelayedInitSubsystem<A> {
    Future<A> future { get; }
    /// <summary>Starts it if it has not started; later calls do nothing.</summary>
    void tryInit();
  }

  public class DelayedInitSubsystem<A> : IDelayedInitSubsystem<A> {
    public Future<A> future { get; }
    readonly Act<Promise<A>> init;
    Promise<A> promise;

    public DelayedInitSubsystem(Act<Promise<A>> init) {
      this.init = init;
      future = Future<A>.async(out promise);
    }

    public void tryInit() {
      if (promise == null) return;
      var p = promise;
      promise = null;
      init(p);
    }
  }

  public static class DelayedInitSubsystemExts {
    /// <summary>
    /// The same subsystem seen through mapper; a None from mapper is logged under name and the
    /// mapped one never completes.
    /// </summary>
    public static IDelayedInitSubsystem<B> map<A, B>(
      this IDelayedInitSubsystem<A> subsystem, string name, Fn<A, Option<B>> mapper
    ) => new DelayedInitSubsystem<B>(promise => {
      subsystem.future.onComplete(a => {
        var b = mapper(a);
        if (b.isSome) promise.complete(b.get);
        else Log.error($"[{name}] could not be made from {a}");
      });
      subsystem.tryInit();
    });
  }
}
