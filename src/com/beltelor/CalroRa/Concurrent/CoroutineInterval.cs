using System.Collections;
using System.Collections.Generic;
using com.beltelor.CalroRa.Data;

namespace com.beltelor.CalroRa.Concurrent {
  /// <summary>
  /// How far through an interval, from 0 to 1.
  /// </summary>
  public struct Percentage {
    public readonly float value;
    public Percentage(float value) { this.value = value; }
  }

  /// <summary>
  /// Enumerated once a frame by a coroutine: the part of the duration passed since the first step,
  /// while it is under 1; the step that finds the time up ends it.
  /// </summary>
  public class CoroutineInterval : IEnumerable<Percentage> {
    readonly Duration duration;
    readonly TimeScale timeScale;

    public CoroutineInterval(Duration duration, TimeScale timeScale) {
      this.duration = duration;
      this.timeScale = timeScale;
    }

    public IEnumerator<Percentage> GetEnumerator() {
      var start = timeScale.now();
      for (var passed = 0f; passed < duration.seconds; passed = timeScale.now() - start)
        yield return new Percentage(passed / duration.seconds);
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
