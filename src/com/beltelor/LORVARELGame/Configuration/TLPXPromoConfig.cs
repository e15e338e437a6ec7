using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// The x-promo config as fetched: the games to promote and what they share.
  /// </summary>
  public class TLPXPromoConfig {
    public readonly ImmutableArray<XPromoGridButtonSettings> apps;
    public readonly XPromoSharedSettings shared;

    public TLPXPromoConfig(ImmutableArray<XPromoGridButtonSettings> apps, XPromoSharedSettings shared) {
      this.apps = apps;
      this.shared = shared;
    }

    /// <summary>
    /// {"apps": [{"bundle", "url", "logo", "title"}...], "shared": {"title"}}
    /// </summary>
    public static readonly Config.Parser<TLPXPromoConfig> parser = (path, node) => {
      try {
        string str(JsonElement e, string key) => e.TryGetProperty(key, out var v) ? v.GetString() : "";
        var apps = node.GetProperty("apps").EnumerateArray().Select(a => new XPromoGridButtonSettings(
          str(a, "bundle"), str(a, "url"), str(a, "logo"), str(a, "title")
        )).ToImmutableArray();
        var shared = node.TryGetProperty("shared", out var s) ? new XPromoSharedSettings(str(s, "title")) : new XPromoSharedSettings("");
        return Either<ConfigLookupError, TLPXPromoConfig>.Right(new TLPXPromoConfig(apps, shared));
      }
      catch (System.Exception e) when (e is System.Collections.Generic.KeyNotFoundException || e is System.InvalidOperationException) {
        return Either<ConfigLookupError, TLPXPromoConfig>.Left(new ConfigLookupError(path, e.Message));
      }
    };
  }

  /// <summary>
  /// One promoted game: its package, store page, logo image and name.
  /// </summary>
  public class XPromoGridButtonSettings {
    public readonly string bundleIdentifier, storeUrl, logoUrl, title;

    public XPromoGridButtonSettings(string bundleIdentifier, string storeUrl, string logoUrl, string title) {
      this.bundleIdentifier = bundleIdentifier;
      this.storeUrl = storeUrl;
      this.logoUrl = logoUrl;
      this.title = title;
    }

    public override string ToString() => $"XPromoGame({bundleIdentifier})";
  }

  /// <summary>
  /// What every promoted game shares: the listing's title.
  /// </summary>
  public class XPromoSharedSettings {
    public readonly string title;
    public XPromoSharedSettings(string title) { this.title = title; }
  }
}
