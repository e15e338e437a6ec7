namespace Assets.Code.Screens.enums {
  /// <summary>
  /// The game's screens; ScreensEnumExts gives them from their names.
  /// </summary>
  public enum ScreensEnum {
    Start, CarSelect, LevelSelect, WorldSelect, WorldUnlock, NoAds, Play, LevelFinished,
    ParentalGate, Settings, Lottery, Currency, MoreGames, About, FinishedAllLevels
  }

  /// <summary>
  /// What the mascot can be made to do; MascotTriggers2 gives them from their names.
  /// </summary>
  public enum MascotTriggers { eyes, jump, sad, scale, talk }
}
