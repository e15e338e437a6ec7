namespace com.beltelor.CalroRa.Logger {
  public static partial class ILogExts {
    public static bool isVerbose(this ILog log) => log.willLog(Log.Level.VERBOSE);
    public static bool isDebug(this ILog log) => log.willLog(Log.Level.DEBUG);
    public static bool isInfo(this ILog log) => log.willLog(Log.Level.INFO);
    public static bool isWarn(this ILog log) => log.willLog(Log.Level.WARN);
    public static bool isError(this ILog log) => log.willLog(Log.Level.ERROR);
    public static void verbose(this ILog log, object o) => log.log(Log.Level.VERBOSE, o);
    public static void debug(this ILog log, object o) => log.log(Log.Level.DEBUG, o);
    public static void info(this ILog log, object o) => log.log(Log.Level.INFO, o);
    public static void warn(this ILog log, object o) => log.log(Log.Level.WARN, o);
    public static void error(this ILog log, object o) => log.log(Log.Level.ERROR, o);

    /// <summary>
    /// The same log, each message after the scope; the level is the log's.
    /// </summary>
    public static ILog withScope(this ILog log, string scope) => new ScopedLog(log, scope);

    class ScopedLog : ILog {
      readonly ILog backing;
      readonly string scope;
      public ScopedLog(ILog backing, string scope) { this.backing = backing; this.scope = scope; }
      public Log.Level level { get => backing.level; set => backing.level = value; }
      public bool willLog(Log.Level l) => backing.willLog(l);
      public void log(Log.Level l, object o) => backing.log(l, $"{scope} {o}");
    }
  }
}
