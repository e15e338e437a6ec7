using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Concurrent {
  public static partial class ASync {
    /// <summary>
    /// Calls f every given seconds for the whole app session, until f returns false.
    /// </summary>
    public static Coroutine EveryXSeconds(float seconds, Fn<bool> f) =>
      TimeContext.DEFAULT.every(Duration.fromSeconds(seconds), f, nameof(EveryXSeconds));
  }
}
