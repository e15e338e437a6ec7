using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.Analytics;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>
  /// A part that starts only when first asked to (tryInit); future completes with it once it is
  /// up, and stays pending when it can't come up.
  /// </summary>
  public interface IDelayedInitSubsystem<A> {
    Future<A> future { get; }
    /// <summary>
    /// Starts it; calls after the first do nothing.
    /// </summary>
    void tryInit();
    /// <summary>
    /// Made from this one once it is up; None from the mapper leaves it pending.
    /// </summary>
    IDelayedInitSubsystem<B> map<B>(string name, Fn<A, Option<B>> mapper);
  }

  /// <summary>
  /// Runs its init on the first tryInit, reporting how each subsystem came out (AE_Subsystem).
  /// </summary>
  public class DelayedInitSubsystem<A> : IDelayedInitSubsystem<A> {
    readonly string name;
    readonly LORVARELAnalytics analytics;
    readonly Act<Act<AE_Subsystem.Kind, A>> init;
    readonly Promise<A> promise;
    bool started;

    public Future<A> future { get; }

    /// <summary>
    /// init is handed a function to call with the outcome, and the value on Success.
    /// </summary>
    public DelayedInitSubsystem(string name, LORVARELAnalytics analytics, Act<Act<AE_Subsystem.Kind, A>> init) {
      this.name = name;
      this.analytics = analytics;
      this.init = init;
      future = Future<A>.async(out promise);
    }

    public void tryInit() {
      if (started) return;
      started = true;
      init((kind, a) => {
        analytics.report(new AE_Subsystem(name, kind));
        if (kind == AE_Subsystem.Kind.Success) promise.tryComplete(a);
      });
    }

    public IDelayedInitSubsystem<B> map<B>(string name, Fn<A, Option<B>> mapper) =>
      new DelayedInitSubsystem<B>(name, analytics, done => {
        tryInit();
        future.onComplete(a => mapper(a).voidFold(
          () => done(AE_Subsystem.Kind.MapperNone, default), b => done(AE_Subsystem.Kind.Success, b)
        ));
      });
  }
}
