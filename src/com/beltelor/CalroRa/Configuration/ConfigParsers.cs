using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Configuration {
  public static partial class Config {
    /// <summary>
    /// Accepts only the given JSON kind; name is the wording used in the error.
    /// </summary>
    static Parser<A> kind<A>(JsonValueKind k, string name, Fn<JsonElement, A> read) => (path, node) =>
      node.ValueKind == k
        ? Either<ConfigLookupError, A>.Right(read(node))
        : Either<ConfigLookupError, A>.Left(new ConfigLookupError(path, $"expected {name}, got {node.ValueKind}"));

    /// <summary>
    /// JSON has two Boolean kinds, True and False, so either is accepted.
    /// </summary>
    public static readonly Parser<bool> boolParser = (path, node) =>
      node.ValueKind == JsonValueKind.True || node.ValueKind == JsonValueKind.False
        ? Either<ConfigLookupError, bool>.Right(node.GetBoolean())
        : Either<ConfigLookupError, bool>.Left(new ConfigLookupError(path, $"expected a Boolean, got {node.ValueKind}"));

    /// <summary>
    /// Any number passes; GetSingle gives the nearest float.
    /// </summary>
    public static readonly Parser<float> floatParser = kind(JsonValueKind.Number, "a float", n => n.GetSingle());

    /// <summary>
    /// Also fails for negatives, fractions and values over uint.MaxValue, though the message names
    /// only the kind.
    /// </summary>
    public static readonly Parser<uint> uintParser = (path, node) =>
      node.ValueKind == JsonValueKind.Number && node.TryGetUInt32(out var u)
        ? Either<ConfigLookupError, uint>.Right(u)
        : Either<ConfigLookupError, uint>.Left(new ConfigLookupError(path, $"expected a uint, got {node.ValueKind}"));

    /// <summary>
    /// Every element read with the parser; the first that fails fails the list.
    /// </summary>
    public static Parser<ImmutableArray<A>> immutableArrayParser<A>(Parser<A> parser) => (path, node) => {
      if (node.ValueKind != JsonValueKind.Array)
        return Either<ConfigLookupError, ImmutableArray<A>>.Left(new ConfigLookupError(path, $"expected an Array, got {node.ValueKind}"));
      var b = ImmutableArray.CreateBuilder<A>();
      var i = 0;
      foreach (var e in node.EnumerateArray()) {
        // Each element's path gets its index, as "cars[2]".
        var r = parser($"{path}[{i++}]", e);
        // Stops at the first failing element; later ones are not read.
        if (r.isLeft) return Either<ConfigLookupError, ImmutableArray<A>>.Left(r.leftValue.get);
        b.Add(r.rightValue.get);
      }
      return Either<ConfigLookupError, ImmutableArray<A>>.Right(b.ToImmutable());
    };

    public static Parser<ImmutableHashSet<A>> immutableHashSetParser<A>(Parser<A> parser) =>
      immutableArrayParser(parser).map(a => a.ToImmutableHashSet());

    /// <summary>
    /// An object read field by field through IConfig; a failed lookup fails the parse.
    /// </summary>
    public static Parser<A> objParser<A>(Fn<IConfig, A> read) => (path, node) => {
      if (node.ValueKind != JsonValueKind.Object)
        return Either<ConfigLookupError, A>.Left(new ConfigLookupError(path, $"expected an Object, got {node.ValueKind}"));
      // A lookup that fails inside read comes back as Left instead of throwing.
      try { return Either<ConfigLookupError, A>.Right(read(new JsonConfig(path, node))); }
      catch (ConfigLookupException e) { return Either<ConfigLookupError, A>.Left(e.error); }
    };

    /// <summary>
    /// The value at the key read with the parser; throws ConfigLookupException if it can't be.
    /// </summary>
    public static A get<A>(this IConfig cfg, string key, Parser<A> parser) {
      var r = cfg.eitherAs(configPathedParser(key, parser));
      return r.isLeft ? throw new ConfigLookupException(r.leftValue.get) : r.rightValue.get;
    }

    /// <summary>
    /// None when the key is missing; a value of the wrong form still throws.
    /// </summary>
    public static Option<A> optGet<A>(this IConfig cfg, string key, Parser<A> parser) {
      var r = cfg.eitherAs(configPathedParser(key, parser));
      if (r.isRight) return r.rightValue;
      // Only the "missing" message counts as absent; any other error still throws.
      return r.leftValue.get.message == "missing" ? Option<A>.None : throw new ConfigLookupException(r.leftValue.get);
    }

    public static string getString(this IConfig cfg, string key) => cfg.get(key, stringParser);
    public static bool getBool(this IConfig cfg, string key) => cfg.get(key, boolParser);
  }
}
