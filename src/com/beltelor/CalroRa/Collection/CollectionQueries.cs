using System.Collections.Generic;
using System.Linq;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Collection {
  public static class CollectionQueries {
    /// <summary>
    /// None only when the key is missing; a stored null comes back as Some(null).
    /// </summary>
    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) =>
      dict.TryGetValue(key, out var v) ? F.some(v) : Option<V>.None;

    /// <summary>
    /// The value, which must be there.
    /// </summary>
    public static V a<K, V>(this IDictionary<K, V> dict, K key) =>
      dict.TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"No key {key} in {dict}");

    /// <summary>
    /// Removes only when the key was there, and returns the removed value.
    /// </summary>
    public static Option<V> getAndRemove<K, V>(this IDictionary<K, V> dict, K key) {
      var v = dict.get(key);
      if (v.isSome) dict.Remove(key);
      return v;
    }

    /// <summary>
    /// The values the function gives for the items it gives one for.
    /// </summary>
    public static IEnumerable<B> collect<A, B>(this IEnumerable<A> items, Fn<A, Option<B>> f) =>
      items.SelectMany(a => f(a).asEnum());

    /// <summary>
    /// Position of the first match, counting from 0; None when nothing matches.
    /// </summary>
    public static Option<int> indexWhere<A>(this IEnumerable<A> items, Fn<A, bool> predicate) {
      var i = 0;
      foreach (var a in items) {
        if (predicate(a)) return F.some(i);
        i++;
      }
      return Option<int>.None;
    }

    public static Option<A> minBy<A, B>(this IEnumerable<A> items, IComparer<B> comparer, Fn<A, B> by) {
      var best = Option<A>.None;
      // None for no items; strict less-than keeps the first of equal items, and by runs again on
      // the best item each step.
      foreach (var a in items)
        if (best.isNone || comparer.Compare(by(a), by(best.get)) < 0) best = F.some(a);
      return best;
    }
  }
}

namespace com.beltelor.CalroRa.Extensions {
  public static partial class ArrayExts {
    public static bool isEmpty<A>(this IReadOnlyCollection<A> c) => c.Count == 0;
    public static bool nonEmpty<A>(this IReadOnlyCollection<A> c) => c.Count != 0;
  }
}

namespace com.beltelor.CalroRa.Data.typeclasses {
  public static class Comparable {
    public static readonly IComparer<int> integer = Comparer<int>.Default;
  }
}
