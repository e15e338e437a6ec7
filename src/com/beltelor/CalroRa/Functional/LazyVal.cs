namespace com.beltelor.CalroRa.Functional {
  /// <summary>
  /// A value worked out on its first read and kept.
  /// </summary>
  public class LazyVal<A> {
    Fn<A> compute;
    A value;

    public LazyVal(Fn<A> compute) { this.compute = compute; }

    public A get {
      get {
        if (compute != null) {
          value = compute();
          compute = null;
          onComputed?.Invoke(value);
          onComputed = null;
        }
        return value;
      }
    }

    /// <summary>
    /// Worked out from this one when first read.
    /// </summary>
    public LazyVal<B> map<B>(Fn<A, B> mapper) => new LazyVal<B>(() => mapper(get));

    /// <summary>
    /// Whether the value was worked out already.
    /// </summary>
    public bool initialized => compute == null;

    /// <summary>
    /// Told the value once it is worked out, by whatever read it first.
    /// </summary>
    internal Act<A> onComputed;

    public override string ToString() => compute == null ? $"LazyVal({value})" : "LazyVal(not computed)";
  }

  public static partial class F {
    public static LazyVal<A> lazy<A>(Fn<A> compute) => new LazyVal<A>(compute);
    /// <summary>
    /// One that is already known.
    /// </summary>
    public static LazyVal<A> lazy<A>(A value) => new LazyVal<A>(() => value);
  }
}
