using System;
using System.Globalization;

namespace com.beltelor.CalroRa.Data.typeclasses {
  /// <summary>
  /// Values as text for the wire and for people: numbers in the invariant culture, so a
  /// device's locale never changes them; everything else by its ToString.
  /// </summary>
  public static partial class Str {
    public static string s<A>(A a) =>
      a is IStr str ? str.asString() : a is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : a?.ToString();
  }
}
