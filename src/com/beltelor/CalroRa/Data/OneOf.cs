using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// Exactly one of three values.
  /// </summary>
  public struct OneOf<A, B, C> {
    /// <summary>
    /// Kind says which field holds the value; the others stay default, and a default OneOf is kind
    /// A.
    /// </summary>
    enum Kind : byte { A, B, C }
    readonly Kind kind;
    readonly A a;
    readonly B b;
    readonly C c;

    public void voidFold(Act<A> onA, Act<B> onB, Act<C> onC) {
      switch (kind) {
        case Kind.A: onA(a); break;
        case Kind.B: onB(b); break;
        // Every kind but A and B lands here, that is C.
        default: onC(c); break;
      }
    }

    public override string ToString() =>
      kind == Kind.A ? $"OneOf.A({a})" : kind == Kind.B ? $"OneOf.B({b})" : $"OneOf.C({c})";
  }
}
