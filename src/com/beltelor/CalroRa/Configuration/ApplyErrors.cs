namespace com.beltelor.CalroRa.Configuration {
  /// <summary>
  /// Why fetched config JSON could not be applied; each carries the URLs it came from.
  /// </summary>
  public abstract class ApplyError {
    public readonly ConfigFetcher.Urls urls;

    protected ApplyError(ConfigFetcher.Urls urls) { this.urls = urls; }
  }

  /// <summary>
  /// The text is not valid JSON.
  /// </summary>
  public sealed class ConfigApplyError : ApplyError {
    public readonly string error;

    public ConfigApplyError(string error, ConfigFetcher.Urls urls) : base(urls) { this.error = error; }

    public override string ToString() => $"{nameof(ConfigApplyError)}({error}, {urls})";
  }

  /// <summary>
  /// The JSON parsed, but the parser could not read its value from it.
  /// </summary>
  public sealed class ApplyInitError : ApplyError {
    public readonly ReadError error;

    public ApplyInitError(ConfigFetcher.Urls urls, ReadError error) : base(urls) { this.error = error; }

    public override string ToString() => $"{nameof(ApplyInitError)}({error}, {urls})";
  }

  /// <summary>
  /// A parser's failure on a config.
  /// </summary>
  public struct ReadError {
    public readonly IConfig config;
    public readonly ConfigLookupError error;

    public ReadError(IConfig config, ConfigLookupError error) {
      this.config = config;
      this.error = error;
    }

    public override string ToString() => $"{nameof(ReadError)}({config}, {error})";
  }
}
