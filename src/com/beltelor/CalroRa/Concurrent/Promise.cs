using System;

namespace com.beltelor.CalroRa.Concurrent {
  /// <summary>
  /// Completes its future, once.
  /// </summary>
  public sealed class Promise<A> {
    readonly Future<A> future;

    internal Promise(Future<A> future) { this.future = future; }

    /// <summary>
    /// Throws when the future is already complete.
    /// </summary>
    public void complete(A a) {
      if (!tryComplete(a)) throw new InvalidOperationException($"{future} is already complete, can't complete it with {a}");
    }

    /// <summary>
    /// False, changing nothing, when the future is already complete.
    /// </summary>
    public bool tryComplete(A a) => future.tryComplete(a);
  }
}
