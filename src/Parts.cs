/// <summary>
/// Which optional parts the build holds, as the project's build scripts would generate it.
/// </summary>
public static partial class Parts {
  public const bool firebase = true;
  /// <summary>
  /// The LORVARELGame ads part is in the build.
  /// </summary>
  public const bool tlpgame_ads = true;
}
