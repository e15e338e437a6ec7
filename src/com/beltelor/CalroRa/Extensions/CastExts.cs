namespace com.beltelor.CalroRa.Extensions {
  public static class CastExts {
    /// <summary>
    /// a.cast&lt;A&gt;().to&lt;B&gt;() downcasts a seen as A to B; it throws when a is no B.
    /// </summary>
    public static CastBuilder<A> cast<A>(this A a) => new CastBuilder<A>(a);

    public struct CastBuilder<A> {
      readonly A a;
      public CastBuilder(A a) { this.a = a; }
      public B to<B>() where B : A => (B) a;
    }
  }
}
