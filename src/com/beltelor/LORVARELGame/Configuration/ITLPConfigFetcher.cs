using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.LORVARELGame.Data;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// Fetches a config of a CfgVer from its URLs.
  /// </summary>
  public interface ITLPConfigFetcher {
    Future<Either<LORVARELConfigFetcher.Failure, ConfigJsonWithURLAndCfgVer>> fetch(
      CfgVer cfgVer, Option<GeocodeResult> deviceGeocoding, Duration fetchTimeout,
      LORVARELConfigFetcherUrls urls, Age playerAge, ILog log
    );
  }
}
