using System;

namespace com.beltelor.CalroRa.Functional {
  public static partial class F {
    public static Tpl<P1, P2> t<P1, P2>(P1 p1, P2 p2) => new Tpl<P1, P2>(p1, p2);
  }

  public static class TplExts {
    /// <summary>
    /// Unpacks the pair into the function.
    /// </summary>
    public static R ua<P1, P2, R>(this Tpl<P1, P2> t, Fn<P1, P2, R> f) => f(t._1, t._2);
    /// <summary>
    /// The same unpacking, for a function with no result.
    /// </summary>
    public static void ua<P1, P2>(this Tpl<P1, P2> t, Act<P1, P2> f) => f(t._1, t._2);
  }
}
