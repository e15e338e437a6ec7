using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Configuration {
  /// <summary>
  /// A config object: typed getters that throw ConfigLookupException for a key that is missing or
  /// of another type, sub-configs, and parsers applied to it.
  /// </summary>
  public interface IConfig {
    int getInt(string key);
    IConfig getSubConfig(string key);
    Either<ConfigLookupError, A> eitherAs<A>(Config.Parser<A> parser);
  }
}
