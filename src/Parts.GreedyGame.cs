public static partial class Parts {
  /// <summary>
  /// The GreedyGame native ads SDK is in the build.
  /// </summary>
  public const bool greedygame = true;
}
