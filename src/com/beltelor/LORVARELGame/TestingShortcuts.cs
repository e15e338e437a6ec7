using System;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// Whether this is a testing build: the build scripts set TESTING_SHORTCUTS=1 for one. Such a
  /// build logs analytics instead of sending them and keeps its own frame rate.
  /// </summary>
  public static class TestingShortcuts {
    public static bool enabled => Environment.GetEnvironmentVariable("TESTING_SHORTCUTS") == "1";
  }
}
