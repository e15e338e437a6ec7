using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class AnyExts {
    /// <summary>
    /// The mapper applied to the value, so a chain can go on through it.
    /// </summary>
    public static B mapVal<A, B>(this A a, Fn<A, B> mapper) => mapper(a);
  }
}
