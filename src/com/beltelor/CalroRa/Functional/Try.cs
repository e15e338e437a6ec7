using System;

namespace com.beltelor.CalroRa.Functional {
  /// <summary>
  /// The value a computation gave, or the exception it threw.
  /// </summary>
  public struct Try<A> {
    readonly A value;
    public readonly Exception exception;

    public Try(A value) { this.value = value; exception = null; }
    public Try(Exception exception) { value = default; this.exception = exception; }

    /// <summary>
    /// A default Try has no exception and so reads as a success holding a default value.
    /// </summary>
    public bool isSuccess => exception == null;
    public Option<A> toOption => isSuccess ? F.some(value) : Option<A>.None;
  }

  public static partial class F {
    public static Try<A> doTry<A>(Fn<A> f) {
      // Catches everything f throws, so callers check isSuccess instead of catching.
      try { return new Try<A>(f()); }
      catch (Exception e) { return new Try<A>(e); }
    }
  }
}
