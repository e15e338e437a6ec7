using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.Configuration;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>
  /// The two configs the loader waits for: common to the studio's games, and this game's own.
  /// </summary>
  public struct ImmediateConfigsData<A> {
    public readonly Option<A> gameCommon, game;

    public ImmediateConfigsData(Option<A> gameCommon, Option<A> game) {
      this.gameCommon = gameCommon;
      this.game = game;
    }
  }

  /// <summary>
  /// A config the loader waits for: its name, where it is fetched from and its format version.
  /// </summary>
  public struct ImmediateConfigData {
    public readonly string name;
    public readonly LORVARELConfigFetcherUrls urls;
    public readonly CfgVer cfgVer;

    public ImmediateConfigData(string name, LORVARELConfigFetcherUrls urls, CfgVer cfgVer) {
      this.name = name;
      this.urls = urls;
      this.cfgVer = cfgVer;
    }
  }

  /// <summary>
  /// The parsed configs the loader waited for.
  /// </summary>
  public struct ImmediateConfigs<GC, G> {
    public readonly GC gameCommon;
    public readonly G game;

    public ImmediateConfigs(GC gameCommon, G game) {
      this.gameCommon = gameCommon;
      this.game = game;
    }
  }
}
