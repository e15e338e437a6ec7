using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Extensions {
  /// <summary>
  /// Chained adds for building parameter lists: each returns the collection.
  /// </summary>
  public static class CollectionBuilderExts {
    public static D addAnd<D, K, V>(this D dict, K key, V value) where D : IDictionary<K, V> {
      dict.Add(key, value);
      return dict;
    }

    /// <summary>
    /// Adds the pair only when there is a value.
    /// </summary>
    public static D addOptAnd<D, K, V>(this D dict, K key, Option<V> value) where D : IDictionary<K, V> {
      foreach (var v in value) dict.Add(key, v);
      return dict;
    }

    public static ImmutableArray<A>.Builder addAnd<A>(this ImmutableArray<A>.Builder b, A a) {
      b.Add(a);
      return b;
    }

    public static ImmutableArray<A>.Builder addOptAnd<A>(this ImmutableArray<A>.Builder b, Option<A> a) {
      foreach (var v in a) b.Add(v);
      return b;
    }

    public static ImmutableArray<A>.Builder addRangeAnd<A>(this ImmutableArray<A>.Builder b, IEnumerable<A> items) {
      b.AddRange(items);
      return b;
    }
  }

  public static partial class EnumerableExts {
    public static string mkStringEnum<A>(this IEnumerable<A> e, string separator, string start = "", string end = "") =>
      start + string.Join(separator, e) + end;
    public static string mkString<A>(this IEnumerable<A> e, string separator) => string.Join(separator, e);

    public static ImmutableArray<B> map<A, B>(this ImmutableArray<A> a, Fn<A, B> mapper) =>
      a.Select(x => mapper(x)).ToImmutableArray();
  }

  public static class DateTimeExts {
    /// <summary>
    /// Whole seconds from the time up to now: positive for a time in the past.
    /// </summary>
    public static long secondsFromNow(this DateTime t) => (long) (DateTime.Now - t).TotalSeconds;
  }

  public static partial class StringExts {
    public static string toBase64(this string s) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
    /// <summary>
    /// None for an empty or null string.
    /// </summary>
    public static Option<string> nonEmptyOpt(this string s) => string.IsNullOrEmpty(s) ? Option<string>.None : F.some(s);
  }
}
