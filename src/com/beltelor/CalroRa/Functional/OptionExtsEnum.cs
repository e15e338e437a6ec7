using System.Collections.Generic;

namespace com.beltelor.CalroRa.Functional {
  public static partial class OptionExts {
    /// <summary>
    /// The value as a sequence of none or one.
    /// </summary>
    public static IEnumerable<A> asEnum<A>(this Option<A> opt) {
      foreach (var a in opt) yield return a;
    }

    public static void forEach<A>(this Option<A> opt, Act<A> action) {
      foreach (var a in opt) action(a);
    }

    public static Option<A> flatten<A>(this Option<Option<A>> opt) => opt.isSome ? opt.get : Option<A>.None;
  }
}
