using System;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// Tags a Google Play link so the install it brings reports where it came from.
  /// </summary>
  public static class GooglePlayTracking {
    /// <summary>
    /// The referrer query part, e.g. referrer=utm_source%3Dgame%26utm_medium%3Dfallback_ads.
    /// </summary>
    public static string queryStringPart(string source, string medium) =>
      "referrer=" + Uri.EscapeDataString($"utm_source={source}&utm_medium={medium}");
  }
}
