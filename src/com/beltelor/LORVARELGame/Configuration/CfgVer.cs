namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// The version of a config's format that this build reads; the server serves that one.
  /// </summary>
  public struct CfgVer {
    public readonly string value;

    public CfgVer(string value) { this.value = value; }

    public override string ToString() => $"{nameof(CfgVer)}({value})";
  }

  /// <summary>
  /// A revision of a config within its CfgVer.
  /// </summary>
  public struct CfgSubVer {
    public readonly uint value;

    public CfgSubVer(uint value) { this.value = value; }

    public override string ToString() => $"{nameof(CfgSubVer)}({value})";
  }
}
