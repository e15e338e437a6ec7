using System.Collections.Immutable;

namespace com.beltelor.CalroRa.Collection.Immutable {
  /// <summary>
  /// Small lists of up to four elements.
  /// </summary>
  public static class SList4 {
    public static ImmutableArray<A> create<A>(A a1, A a2) => ImmutableArray.Create(a1, a2);
  }
}
