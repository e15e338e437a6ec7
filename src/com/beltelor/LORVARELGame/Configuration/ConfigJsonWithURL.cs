using System;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// Config JSON text and the URLs it was fetched from.
  /// </summary>
  public struct ConfigJsonWithURL {
    public readonly string json;
    public readonly ConfigFetcher.Urls urls;

    public ConfigJsonWithURL(string json, ConfigFetcher.Urls urls) {
      this.json = json;
      this.urls = urls;
    }

    public override string ToString() => $"{nameof(ConfigJsonWithURL)}({urls}, {json.Length} chars)";
  }

  /// <summary>
  /// Fetched config JSON with the CfgVer it was fetched for.
  /// </summary>
  public struct ConfigJsonWithURLAndCfgVer {
    public readonly ConfigJsonWithURL cfgJson;
    public readonly CfgVer cfgVer;

    public ConfigJsonWithURLAndCfgVer(ConfigJsonWithURL cfgJson, CfgVer cfgVer) {
      this.cfgJson = cfgJson;
      this.cfgVer = cfgVer;
    }

    /// <summary>
    /// Stored as JSON, CfgVer, fetch URL, report URL.
    /// </summary>
    public static readonly ISerializedRW<ConfigJsonWithURLAndCfgVer> serializedRW = SerializedRW.map(
      SerializedRW.and(
        SerializedRW.and(SerializedRW.str, SerializedRW.str),
        SerializedRW.and(SerializedRW.str, SerializedRW.str)
      ),
      t => F.some(new ConfigJsonWithURLAndCfgVer(
        new ConfigJsonWithURL(t._1._1, new ConfigFetcher.Urls(new Uri(t._2._1), new Uri(t._2._2))),
        new CfgVer(t._1._2)
      )),
      c => F.t(
        F.t(c.cfgJson.json, c.cfgVer.value),
        F.t(c.cfgJson.urls.fetchUrl.OriginalString, c.cfgJson.urls.reportUrl.OriginalString)
      )
    );

    public override string ToString() => $"{nameof(ConfigJsonWithURLAndCfgVer)}({cfgJson}, {cfgVer})";
  }
}
