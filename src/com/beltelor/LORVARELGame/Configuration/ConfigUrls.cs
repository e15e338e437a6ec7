using System.Collections.Immutable;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Data;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// Where each of the game's configs is fetched from.
  /// </summary>
  public class ConfigUrls {
    /// <summary>
    /// The production config servers are not part of this build, so the list is empty: configs
    /// come from the custom URL settings (GeneratedBuildInfo) or not at all.
    /// </summary>
    public static readonly ImmutableArray<Url> PRODUCTION_URLS = ImmutableArray<Url>.Empty;

    public readonly LORVARELConfigFetcherUrls gameCommon, game, lorvarelGame;
    public readonly Option<LORVARELConfigFetcherUrls> xpromo;

    public ConfigUrls(
      LORVARELConfigFetcherUrls gameCommon, LORVARELConfigFetcherUrls game,
      LORVARELConfigFetcherUrls lorvarelGame, Option<LORVARELConfigFetcherUrls> xpromo
    ) {
      this.gameCommon = gameCommon;
      this.game = game;
      this.lorvarelGame = lorvarelGame;
      this.xpromo = xpromo;
    }
  }
}
