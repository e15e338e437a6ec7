namespace com.beltelor.CalroRa.Functional {
  public partial struct These<A, B> {
    public These(A a, B b) : this() {
      thisValue = F.some(a);
      thatValue = F.some(b);
    }
  }

  /// <summary>
  /// An A waiting for the type of the other side: a.thiz().t&lt;B&gt;() is These with only a.
  /// </summary>
  public struct ThisBuilder<A> {
    readonly A a;
    public ThisBuilder(A a) { this.a = a; }
    public These<A, B> t<B>() => new These<A, B>(a);
  }

  public static partial class F {
    public static These<A, B> these<A, B>(A a, B b) => new These<A, B>(a, b);
  }

  public static class TheseExts {
    public static ThisBuilder<A> thiz<A>(this A a) => new ThisBuilder<A>(a);
  }
}
