using System.Collections.Generic;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class EnumerableExts {
    /// <summary>
    /// The elements for a log line: [a, b, c].
    /// </summary>
    public static string asDebugString<A>(this IEnumerable<A> enumerable) =>
      $"[{string.Join(", ", enumerable)}]";
  }
}
