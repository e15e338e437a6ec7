using UnityEngine;

namespace com.beltelor.CalroRa.Logger {
  public interface ILog {
    Log.Level level { get; set; }
    bool willLog(Log.Level l);
    void log(Log.Level l, object o);
  }

  /// <summary>
  /// Writes to the engine's log at or above its level.
  /// </summary>
  public class UnityLog : ILog {
    public Log.Level level { get; set; } = Log.Level.INFO;
    public bool willLog(Log.Level l) => l >= level;
    public void log(Log.Level l, object o) {
      if (!willLog(l)) return;
      var msg = $"[{l}]> {o}";
      if (l >= Log.Level.ERROR) Debug.LogError(msg);
      else if (l == Log.Level.WARN) Debug.LogWarning(msg);
      else Debug.Log(msg);
    }
  }

  public static partial class Log {
    public enum Level : byte { VERBOSE = 10, DEBUG = 20, INFO = 30, WARN = 40, ERROR = 50 }

    public static ILog defaultLogger = new UnityLog();

    public static bool willLog(Level l) => defaultLogger.willLog(l);
    public static bool isDebug => willLog(Level.DEBUG);
    public static bool isInfo => willLog(Level.INFO);
    public static bool isWarn => willLog(Level.WARN);
    public static bool isError => willLog(Level.ERROR);

    public static void log(Level l, object o) => defaultLogger.log(l, o);
    /// <summary>
    /// Debug message, also kept in release builds.
    /// </summary>
    public static void rdebug(object o) => log(Level.DEBUG, o);
    public static void info(object o) => log(Level.INFO, o);
    public static void warn(object o) => log(Level.WARN, o);
    public static void error(object o) => log(Level.ERROR, o);
  }
}
