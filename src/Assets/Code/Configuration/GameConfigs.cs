using System.Collections.Immutable;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Functional;

namespace Assets.Code.Configuration {
  /// <summary>
  /// The game's own config, whichever flavor: FKRs, advanced moto, or none.
  /// </summary>
  public interface IImmediateConfig { }

  /// <summary>
  /// The config every flavor reads, from the "game" object of the game-common config.
  /// </summary>
  public class GameConfigCommon {
    public class Analytics {
      /// <summary>
      /// Added to the analytics experiment name when set.
      /// </summary>
      public readonly Option<string> experimentName;
      public Analytics(Option<string> experimentName) { this.experimentName = experimentName; }
    }

    public class Init {
      /// <summary>
      /// The level load at which the LORVAREL config and ads start; 0 starts them while loading.
      /// </summary>
      public readonly uint initLORVARELConfigAtNthLevelLoad, initLORVARELAdsAtNthLevelLoad;
      public Init(uint initLORVARELConfigAtNthLevelLoad, uint initLORVARELAdsAtNthLevelLoad) {
        this.initLORVARELConfigAtNthLevelLoad = initLORVARELConfigAtNthLevelLoad;
        this.initLORVARELAdsAtNthLevelLoad = initLORVARELAdsAtNthLevelLoad;
      }
    }

    public readonly int targetFPS;
    public readonly Analytics analytics;
    public readonly Init init;
    public readonly bool nativeAdsEnabled;

    public GameConfigCommon(int targetFPS, Analytics analytics, Init init, bool nativeAdsEnabled) {
      this.targetFPS = targetFPS;
      this.analytics = analytics;
      this.init = init;
      this.nativeAdsEnabled = nativeAdsEnabled;
    }

    public static readonly Config.Parser<GameConfigCommon> parser = Config.objParser(c => new GameConfigCommon(
      c.getInt("targetFPS"),
      new Analytics(c.getSubConfig("analytics").optGet("experimentName", Config.stringParser)),
      new Init(
        c.get("init.initLORVARELConfigAtNthLevelLoad", Config.uintParser),
        c.get("init.initLORVARELAdsAtNthLevelLoad", Config.uintParser)
      ),
      c.getBool("nativeAdsEnabled")
    ));

    public override string ToString() =>
      $"{nameof(GameConfigCommon)}(targetFPS: {targetFPS}, experimentName: {analytics.experimentName}, " +
      $"LORVARELConfig at load {init.initLORVARELConfigAtNthLevelLoad}, LORVARELAds at load {init.initLORVARELAdsAtNthLevelLoad}, " +
      $"nativeAds: {nativeAdsEnabled})";
  }

  /// <summary>
  /// The FKRs game's config: the base chance to win a car and the wins after which a car is guaranteed.
  /// </summary>
  public class FKRsGameConfig : IImmediateConfig {
    public readonly float baseCarWinningChance;
    public readonly ImmutableArray<uint> guaranteedCarWinningAfter;

    public FKRsGameConfig(float baseCarWinningChance, ImmutableArray<uint> guaranteedCarWinningAfter) {
      this.baseCarWinningChance = baseCarWinningChance;
      this.guaranteedCarWinningAfter = guaranteedCarWinningAfter;
    }

    public static readonly Config.Parser<FKRsGameConfig> parser = Config.objParser(c => new FKRsGameConfig(
      c.get("baseCarWinningChance", Config.floatParser),
      c.get("guaranteedCarWinningAfter", Config.immutableArrayParser(Config.uintParser))
    ));

    public override string ToString() =>
      $"{nameof(FKRsGameConfig)}({baseCarWinningChance}, [{string.Join(", ", guaranteedCarWinningAfter)}])";
  }

  /// <summary>
  /// The advanced moto game's config; it holds nothing yet, but must be there.
  /// </summary>
  public class AdvancedMotoGameConfig : IImmediateConfig {
    public static readonly Config.Parser<AdvancedMotoGameConfig> parser =
      Config.objParser(c => new AdvancedMotoGameConfig());
  }

  /// <summary>
  /// The config of a flavor that has none of its own.
  /// </summary>
  public class NoGameSpecificConfig : IImmediateConfig {
    public static readonly NoGameSpecificConfig instance = new NoGameSpecificConfig();
    NoGameSpecificConfig() { }
  }

  /// <summary>
  /// The configs the game starts on when none can be fetched or read.
  /// </summary>
  public static class DefaultGameConfigs {
    public static readonly GameConfigCommon common = new GameConfigCommon(
      60, new GameConfigCommon.Analytics(Option<string>.None), new GameConfigCommon.Init(0, 1), false
    );
    public static readonly AdvancedMotoGameConfig advanced = new AdvancedMotoGameConfig();

    /// <summary>
    /// The game data's own values where it has them.
    /// </summary>
    public static FKRsGameConfig fkrs(Option<float> baseChanceOpt, Option<ImmutableArray<uint>> guaranteedCarUnlocksOpt) =>
      new FKRsGameConfig(baseChanceOpt.getOrElse(0.5f), guaranteedCarUnlocksOpt.getOrElse(ImmutableArray<uint>.Empty));
  }
}
