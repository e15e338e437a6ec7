namespace com.beltelor.LORVARELGame.Data {
  /// <summary>
  /// Where the device is, as a geocoder found it.
  /// </summary>
  public struct GeocodeResult {
    public readonly string countryCode;

    public GeocodeResult(string countryCode) { this.countryCode = countryCode; }

    public override string ToString() => $"{nameof(GeocodeResult)}({countryCode})";
  }
}
