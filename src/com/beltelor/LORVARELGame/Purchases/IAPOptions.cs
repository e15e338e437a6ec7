namespace com.beltelor.LORVARELGame.Purchases {
  /// <summary>
  /// Which content is sold one piece at a time: neither; the full game unlocks all.
  /// </summary>
  public static class IAPOptions {
    public const bool useUnlockWorld = false, useUnlockCar = false;
  }
}
