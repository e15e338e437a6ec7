namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// The LORVAREL game config, fetched from the config server.
  /// </summary>
  public partial class LORVARELConfig {
    /// <summary>
    /// The format version this build reads; the console shows it as 42 too.
    /// </summary>
    public static readonly CfgVer cfgVer = new CfgVer("42");
  }
}
