using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class AnyExts {
    /// <summary>
    /// Runs the action on the value and gives the value back, so a chain can go on.
    /// </summary>
    public static A tap<A>(this A a, Act<A> action) {
      action(a);
      return a;
    }
  }
}
