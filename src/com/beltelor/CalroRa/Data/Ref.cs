namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// A value that can be read.
  /// </summary>
  public interface Val<out A> {
    A value { get; }
  }

  /// <summary>
  /// A value that can be read and set.
  /// </summary>
  public interface Ref<A> : Val<A> {
    new A value { get; set; }
  }

  public static class Ref {
    /// <summary>
    /// A plain variable.
    /// </summary>
    public static Ref<A> a<A>(A value) => new SimpleRef<A>(value);

    class SimpleRef<A> : Ref<A> {
      public A value { get; set; }
      public SimpleRef(A value) { this.value = value; }
      public override string ToString() => $"Ref({value})";
    }
  }
}
