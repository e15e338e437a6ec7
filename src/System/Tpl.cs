namespace System {
  /// <summary>
  /// A pair of values.
  /// </summary>
  public struct Tpl<P1, P2> {
    public readonly P1 _1;
    public readonly P2 _2;

    public Tpl(P1 p1, P2 p2) {
      _1 = p1;
      _2 = p2;
    }

    public override string ToString() => $"({_1}, {_2})";
  }
}
