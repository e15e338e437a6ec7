namespace com.beltelor.CalroRa.Data {
  public static partial class DurationExts {
    public static Duration seconds(this float seconds) => Duration.fromSeconds(seconds);
    public static Duration seconds(this int seconds) => Duration.fromSeconds(seconds);
    public static Duration second(this int seconds) => seconds.seconds();
    /// <summary>
    /// The cast cuts toward zero: 1.9 ms becomes 1 ms.
    /// </summary>
    public static Duration toDuration(this System.TimeSpan t) => new Duration((int) t.TotalMilliseconds);
  }
}
