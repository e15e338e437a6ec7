namespace com.beltelor.CalroRa.Functional {
  /// <summary>A value worked out on its first read and kept.</summary>
  public class LazyVal<A> {
    Fn<A> compute;
    A value;

    public LazyVal(Fn<A> compute) { this.compute = compute; }

    public A get {
      get {
        if (compute != null) {
          value = compute();
          compute = null;
        }
        return value;
      }
    }

    public override string ToString() => compute == null ? $"LazyVal({value})" : "LazyVal(not computed)";
  }

  public static partial class F {
    public static LazyVal<A> lazy<A>(Fn<A> compute) => new LazyVal<A>(compute);
    /// <summary>One that is already known.</summary>
    public static LazyVal<A> lazy<A>(A value) => new LazyVal<A>(() => value);
  }
}
