/*
 * Provides cache operations for fetched configs tagged with their config version, using the shared
 * cache base and the type's own serializer.
 */
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  public class LORVARELConfigsWithURLAndCfgVerCacheOps : LORVARELCacheOpsBase<ConfigJsonWithURLAndCfgVer> {
    public static readonly LORVARELConfigsWithURLAndCfgVerCacheOps instance =
      new LORVARELConfigsWithURLAndCfgVerCacheOps();
    private LORVARELConfigsWithURLAndCfgVerCacheOps() {}

    public string cacheFileNameFor(CfgVer cfgVer, Option<CfgSubVer> subVersion) {
      var variantName = Option.getOrElse(GeneratedBuildInfo.gameVariantName, "");
      var subVersionS = subVersion.fold("", subVer => $"_{subVer.value}");
      // A missing sub-version or variant leaves that part empty. For example, version value 5,
      // sub-version 2, product "abc" and no variant give "5_2_abc_.json".
      return $"{cfgVer.value}{subVersionS}_{GeneratedBuildInfo.productShortName}_{variantName}.json";
    }

    public override ISerializedRW<ConfigJsonWithURLAndCfgVer> serializedRW =>
      ConfigJsonWithURLAndCfgVer.serializedRW;
  }
}
