namespace com.beltelor.CalroRa.Logger {
  public static partial class ILogExts {
    public static bool isVerbose(this ILog log) => log.willLog(Log.Level.VERBOSE);
    public static bool isDebug(this ILog log) => log.willLog(Log.Level.DEBUG);
    public static bool isWarn(this ILog log) => log.willLog(Log.Level.WARN);
    public static bool isError(this ILog log) => log.willLog(Log.Level.ERROR);
    public static void verbose(this ILog log, object o) => log.log(Log.Level.VERBOSE, o);
    public static void debug(this ILog log, object o) => log.log(Log.Level.DEBUG, o);
    public static void warn(this ILog log, object o) => log.log(Log.Level.WARN, o);
    public static void error(this ILog log, object o) => log.log(Log.Level.ERROR, o);
  }
}
