using com.beltelor.CalroRa.Functional;

namespace System {
  /// <summary>
  /// Three values.
  /// </summary>
  public struct Tpl<P1, P2, P3> {
    /// <summary>
    /// Readonly fields: a triple never changes once built.
    /// </summary>
    public readonly P1 _1;
    public readonly P2 _2;
    public readonly P3 _3;

    public Tpl(P1 p1, P2 p2, P3 p3) {
      _1 = p1;
      _2 = p2;
      _3 = p3;
    }

    public override string ToString() => $"({_1}, {_2}, {_3})";
  }
}

namespace com.beltelor.CalroRa.Functional {
  public static partial class F {
    /// <summary>
    /// Builds the triple with its types inferred, as F.t does for pairs.
    /// </summary>
    public static System.Tpl<P1, P2, P3> t<P1, P2, P3>(P1 p1, P2 p2, P3 p3) => new System.Tpl<P1, P2, P3>(p1, p2, p3);
  }
}
