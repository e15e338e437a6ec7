/// <summary>
/// The build's scripting defines, as Unity would generate them for this build.
/// </summary>
public static class Defines {
  /// <summary>
  /// Built for the Amazon store.
  /// </summary>
  public const bool UNITY_AMAZON_REGULAR = false;
  /// <summary>
  /// Every piece of content counts as bought (a testing build's define; off here).
  /// </summary>
  public const bool ALL_CONTENT_UNLOCKED = false;
}
