using System;

namespace com.beltelor.CalroRa.Functional {
  public static partial class F {
    public static Tpl<P1, P2> t<P1, P2>(P1 p1, P2 p2) => new Tpl<P1, P2>(p1, p2);
  }
}
