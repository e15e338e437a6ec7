using System.Collections.Generic;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class EnumerableExts {
    /// <summary>
    /// The first Some that collector gives for an element, if any.
    /// </summary>
    public static Option<B> collectFirst<A, B>(this IEnumerable<A> enumerable, Fn<A, Option<B>> collector) {
      foreach (var a in enumerable) {
        var b = collector(a);
        if (b.isSome) return b;
      }
      return Option<B>.None;
    }

    /// <summary>
    /// The one value as a sequence.
    /// </summary>
    public static IEnumerable<A> Yield<A>(this A a) { yield return a; }
  }
}
