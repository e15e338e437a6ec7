using System.Collections;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Concurrent {
  /// <summary>
  /// The clock that timed work runs on; tests hand in their own.
  /// </summary>
  public partial interface ITimeContext {
    /// <summary>
    /// Calls f once every duration for as long as it returns true.
    /// </summary>
    Coroutine every(Duration duration, Fn<bool> f, string name);
  }

  /// <summary>
  /// Times work on the frame loop's clock of the given time scale.
  /// </summary>
  public partial class TimeContext : ITimeContext {
    public static readonly TimeContext DEFAULT = new TimeContext(TimeScale.Time);

    public static ITimeContext orDefault(ITimeContext timeContext) => timeContext ?? DEFAULT;

    public readonly TimeScale timeScale;
    public TimeContext(TimeScale timeScale) { this.timeScale = timeScale; }

    public Coroutine every(Duration duration, Fn<bool> f, string name) =>
      new UnityCoroutine(null, everyEnum(duration, f));

    IEnumerator everyEnum(Duration duration, Fn<bool> f) {
      do {
        var end = timeScale.now() + duration.seconds;
        do yield return null; while (timeScale.now() < end);
      } while (f());
    }
  }
}
