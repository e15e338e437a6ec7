using System.Collections.Generic;
using System.Diagnostics;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Utilities {
  /// <summary>
  /// Measures named stages of work; scopes nest, and each close ends the latest open one.
  /// </summary>
  public interface ITiming {
    void openScope(string scope);
    void closeScope();
  }

  /// <summary>
  /// Times scopes on the wall clock and hands each closed one to its callback.
  /// </summary>
  public class Timing : ITiming {
    public struct Data {
      public readonly string scope;
      public readonly Duration duration;

      public Data(string scope, Duration duration) {
        this.scope = scope;
        this.duration = duration;
      }

      public string durationStr => $"{duration.millis}ms";
    }

    readonly Act<Data> onData;
    readonly Stack<(string scope, long start)> open = new Stack<(string, long)>();

    public Timing(Act<Data> onData) { this.onData = onData; }

    public void openScope(string scope) => open.Push((scope, Stopwatch.GetTimestamp()));

    public void closeScope() {
      var (scope, start) = open.Pop();
      onData(new Data(scope, new Duration((int) Stopwatch.GetElapsedTime(start).TotalMilliseconds)));
    }
  }
}
