using System;
using System.Text.Json;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Configuration {
  /// <summary>
  /// Configs read from JSON text (System.Text.Json), and the parsers that read values from them.
  /// </summary>
  public static partial class Config {
    /// <summary>
    /// Reads a value from the JSON node at a dotted path.
    /// </summary>
    public delegate Either<ConfigLookupError, A> Parser<A>(string path, JsonElement node);

    /// <summary>
    /// Left with the JSON error when the text is not valid JSON.
    /// </summary>
    public static Either<string, IConfig> parseJson(string json) {
      try {
        return Either<string, IConfig>.Right(new JsonConfig("", JsonDocument.Parse(json).RootElement));
      }
      catch (JsonException e) {
        return Either<string, IConfig>.Left(e.Message);
      }
    }

    public static readonly Parser<string> stringParser = (path, node) =>
      node.ValueKind == JsonValueKind.String
        ? Either<ConfigLookupError, string>.Right(node.GetString())
        : Either<ConfigLookupError, string>.Left(new ConfigLookupError(path, $"expected a String, got {node.ValueKind}"));

    /// <summary>
    /// The value, whatever the JSON holds.
    /// </summary>
    public static Parser<A> constantParser<A>(A value) => (path, node) => Either<ConfigLookupError, A>.Right(value);

    /// <summary>
    /// Reads the node at the dotted path inside the object with the parser.
    /// </summary>
    public static Parser<A> configPathedParser<A>(string path, Parser<A> parser) => (scope, node) => {
      foreach (var key in path.Split('.')) {
        scope = child(scope, key);
        if (!tryGet(node, key, out node))
          return Either<ConfigLookupError, A>.Left(new ConfigLookupError(scope, "missing"));
      }
      return parser(scope, node);
    };

    public static Parser<B> map<A, B>(this Parser<A> parser, Fn<A, B> mapper) =>
      (path, node) => parser(path, node).mapRight(mapper);

    /// <summary>
    /// Fails where the mapper gives None.
    /// </summary>
    public static Parser<B> flatMap<A, B>(this Parser<A> parser, Fn<string, A, Option<B>> mapper) =>
      (path, node) => parser(path, node).flatMapRight(a => mapper(path, a).fold(
        () => Either<ConfigLookupError, B>.Left(new ConfigLookupError(path, $"can't map {a}")),
        Either<ConfigLookupError, B>.Right
      ));

    static string child(string scope, string key) => scope == "" ? key : $"{scope}.{key}";

    static bool tryGet(JsonElement node, string key, out JsonElement value) {
      value = default;
      return node.ValueKind == JsonValueKind.Object && node.TryGetProperty(key, out value);
    }

    class JsonConfig : IConfig {
      readonly JsonElement node;
      public string scope { get; }

      public JsonConfig(string scope, JsonElement node) {
        this.scope = scope;
        this.node = node;
      }

      JsonElement get(string key, JsonValueKind kind) =>
        tryGet(node, key, out var value) && value.ValueKind == kind ? value : throw lookupFailed(key, kind);

      ConfigLookupException lookupFailed(string key, object expected) =>
        new ConfigLookupException(new ConfigLookupError(child(scope, key), $"expected {expected}"));

      public int getInt(string key) =>
        get(key, JsonValueKind.Number).TryGetInt32(out var i) ? i : throw lookupFailed(key, "an int");

      public IConfig getSubConfig(string key) => new JsonConfig(child(scope, key), get(key, JsonValueKind.Object));

      public Either<ConfigLookupError, A> eitherAs<A>(Parser<A> parser) => parser(scope, node);

      public override string ToString() => $"Config('{scope}')";
    }
  }

  /// <summary>
  /// What could not be read, and where.
  /// </summary>
  public sealed class ConfigLookupError {
    public readonly string path, message;

    public ConfigLookupError(string path, string message) {
      this.path = path;
      this.message = message;
    }

    public override string ToString() => $"{nameof(ConfigLookupError)}('{path}': {message})";
  }

  public class ConfigLookupException : Exception {
    public readonly ConfigLookupError error;

    public ConfigLookupException(ConfigLookupError error) : base(error.ToString()) { this.error = error; }
  }
}
