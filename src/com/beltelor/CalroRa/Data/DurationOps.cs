using System;

namespace com.beltelor.CalroRa.Data {
  public partial struct Duration {
    public static Duration operator -(Duration a, Duration b) => new Duration(a.millis - b.millis);
    public static bool operator <(Duration a, Duration b) => a.millis < b.millis;
    public static bool operator >(Duration a, Duration b) => a.millis > b.millis;
    public static bool operator <=(Duration a, Duration b) => a.millis <= b.millis;
    public static bool operator >=(Duration a, Duration b) => a.millis >= b.millis;
  }

  public static partial class DurationExts {
    public static Duration millis(this int millis) => new Duration(millis);
  }
}
