using System;

namespace com.beltelor.CalroRa.Data {
  public partial struct Duration {
    /// <summary>
    /// The result can be negative when b is longer than a.
    /// </summary>
    public static Duration operator -(Duration a, Duration b) => new Duration(a.millis - b.millis);
    public static bool operator <=(Duration a, Duration b) => a.millis <= b.millis;
    public static bool operator >=(Duration a, Duration b) => a.millis >= b.millis;

    public static readonly Duration zero = new Duration(0);
    /// <summary>
    /// Orders by milliseconds, for use with max or minBy.
    /// </summary>
    public static readonly System.Collections.Generic.IComparer<Duration> comparable =
      System.Collections.Generic.Comparer<Duration>.Create((a, b) => a.millis.CompareTo(b.millis));
  }

  public static partial class DurationExts {
    public static Duration millis(this int millis) => new Duration(millis);

    /// <summary>
    /// The greater of the two by the comparer.
    /// </summary>
    public static A max<A>(this A a, A b, System.Collections.Generic.IComparer<A> comparer) => comparer.Compare(a, b) >= 0 ? a : b;
  }
}
