using System.Collections.Generic;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class EnumerableExts {
    /// <summary>
    /// The first element that matches, if any.
    /// </summary>
    public static Option<A> find<A>(this IEnumerable<A> enumerable, Fn<A, bool> predicate) {
      foreach (var a in enumerable)
        if (predicate(a)) return F.some(a);
      return Option<A>.None;
    }
    /// <summary>
    /// The sequence, then one more element.
    /// </summary>
    public static IEnumerable<A> Concat<A>(this IEnumerable<A> enumerable, A a) =>
      System.Linq.Enumerable.Append(enumerable, a);
  }
}
