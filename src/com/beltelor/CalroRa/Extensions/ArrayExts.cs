using System.Collections.Generic;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class ArrayExts {
    /// <summary>
    /// A new array of the same length; the source is untouched.
    /// </summary>
    public static B[] map<A, B>(this A[] source, Fn<A, B> mapper) {
      var target = new B[source.Length];
      for (var i = 0; i < source.Length; i++) target[i] = mapper(source[i]);
      return target;
    }

    /// <summary>
    /// One element picked at random; None for an empty array.
    /// </summary>
    public static Option<A> random<A>(this IList<A> list) =>
      list.Count == 0 ? Option<A>.None : F.some(list[UnityEngine.Random.Range(0, list.Count)]);

    /// <summary>
    /// Fisher-Yates, in place.
    /// </summary>
    public static void Shuffle<A>(this IList<A> list) {
      // Stops at 1, since the last element left has nothing else to swap with.
      for (var i = list.Count - 1; i > 0; i--) {
        // Integer Range excludes its upper bound, so j runs from 0 to i.
        var j = UnityEngine.Random.Range(0, i + 1);
        var tmp = list[i];
        list[i] = list[j];
        list[j] = tmp;
      }
    }
    public static bool isEmpty(this string s) => s.Length == 0;
  }
}
