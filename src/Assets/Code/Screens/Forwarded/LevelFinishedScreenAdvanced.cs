namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// The level finished screen of the advanced game, which times levels.
  /// </summary>
  public class LevelFinishedScreenAdvanced : LevelFinishedScreenBase {
    public class Init {
      /// <summary>
      /// A time as minutes and seconds, "1:05", with hundredths when asked, "1:05.25".
      /// </summary>
      public static string timeFormat(float seconds, bool withHundredths) {
        var minutes = (int) (seconds / 60);
        var rest = seconds - minutes * 60;
        return withHundredths ? $"{minutes}:{rest:00.00}" : $"{minutes}:{(int) rest:00}";
      }
    }
  }
}
