using System;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Data;

/// <summary>
/// Facts about the build, which the project's build scripts would generate. The custom config
/// URLs come from environment variables, the names in upper snake case (the tests and the Player point them at
/// the server stand-in); unset or empty, the game fetches from its default URLs.
/// </summary>
public static partial class GeneratedBuildInfo {
  public const string productShortName = "kids-racing";
  public static readonly Option<string> gameVariantName = Option<string>.None;

  public static Option<Url> customTestGameCommonConfig => envUrl("CUSTOM_TEST_GAME_COMMON_CONFIG");
  public static Option<Url> customTestGameConfig => envUrl("CUSTOM_TEST_GAME_CONFIG");
  public static Option<Url> customLORVARELGameTestConfig => envUrl("CUSTOM_LORVAREL_GAME_TEST_CONFIG");
  public static Option<Url> customXPromoTestConfig => envUrl("CUSTOM_XPROMO_TEST_CONFIG");
  /// <summary>
  /// The build's x-promo config address (XPROMO_URL); none when unset.
  /// </summary>
  public static Option<Url> xpromoUrl => envUrl("XPROMO_URL");

  static Option<Url> envUrl(string name) =>
    F.opt(Environment.GetEnvironmentVariable(name)).filter(s => s != "").map(s => new Url(s));
}
