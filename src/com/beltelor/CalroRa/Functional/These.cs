namespace com.beltelor.CalroRa.Functional {
  /// <summary>
  /// A, B, or both.
  /// </summary>
  public partial struct These<A, B> {
    public readonly Option<A> thisValue;
    public readonly Option<B> thatValue;

    /// <summary>
    /// Only the A side is set; thatValue stays None.
    /// </summary>
    public These(A a) : this() { thisValue = F.some(a); }

    public override string ToString() => $"These({thisValue})";
  }
}
