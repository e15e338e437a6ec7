using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics {
  /// <summary>
  /// An event Firebase accepts: its name and parameters keep Firebase's rules.
  /// </summary>
  public class FirebaseEvent {
    /// <summary>
    /// Shared by every event without parameters; never write to it.
    /// </summary>
    public static readonly IDictionary<string, OneOf<string, long, double>> emptyParamsDoNotMutate =
      new Dictionary<string, OneOf<string, long, double>>();

    /// <summary>
    /// Firebase's limits as a() checks them: at most 25 parameters, names of 1 to 40 characters,
    /// string values up to 100 characters.
    /// </summary>
    public const int MAX_PARAMS = 25, MAX_NAME_LENGTH = 40, MAX_STRING_VALUE_LENGTH = 100;
    /// <summary>
    /// A name starts with a letter: "level_up" passes, "1up" and "level-up" fail.
    /// </summary>
    static readonly Regex validName = new Regex("^[A-Za-z][A-Za-z0-9_]*$");
    /// <summary>
    /// Names with these prefixes are refused even when otherwise valid.
    /// </summary>
    static readonly string[] reservedPrefixes = { "firebase_", "google_", "ga_" };

    public readonly string name;
    public readonly IDictionary<string, OneOf<string, long, double>> parameters;

    /// <summary>
    /// Private, so every event comes through a() and has passed its checks.
    /// </summary>
    FirebaseEvent(string name, IDictionary<string, OneOf<string, long, double>> parameters) {
      this.name = name;
      this.parameters = parameters;
    }

    /// <summary>
    /// The event, or every rule the name and parameters break.
    /// </summary>
    public static Either<ImmutableList<string>, FirebaseEvent> a(
      string name, IDictionary<string, OneOf<string, long, double>> parameters
    ) {
      // All rules are checked and every breach gathered, rather than stopping at the first.
      var errors = nameErrors("Event name", name).ToList();
      if (parameters.Count > MAX_PARAMS) errors.Add($"{parameters.Count} params, more than {MAX_PARAMS}");
      foreach (var kv in parameters) {
        errors.AddRange(nameErrors("Param name", kv.Key));
        // Only string values have a length limit; long and double values pass as they are.
        kv.Value.voidFold(
          s => { if (s.Length > MAX_STRING_VALUE_LENGTH) errors.Add($"Param '{kv.Key}' value is longer than {MAX_STRING_VALUE_LENGTH}"); },
          _ => { }, _ => { }
        );
      }
      return errors.Count == 0
        ? Either<ImmutableList<string>, FirebaseEvent>.Right(new FirebaseEvent(name, parameters))
        : Either<ImmutableList<string>, FirebaseEvent>.Left(errors.ToImmutableList());
    }

    static IEnumerable<string> nameErrors(string what, string name) {
      // At most one error per name: the first rule it breaks, length first; a null name gets the
      // length error.
      if (string.IsNullOrEmpty(name) || name.Length > MAX_NAME_LENGTH)
        yield return $"{what} '{name}' must have 1 to {MAX_NAME_LENGTH} characters";
      else if (!validName.IsMatch(name))
        yield return $"{what} '{name}' must start with a letter and hold only letters, digits and '_'";
      else if (reservedPrefixes.Any(name.StartsWith))
        yield return $"{what} '{name}' starts with a reserved prefix";
    }

    public override string ToString() => $"{nameof(FirebaseEvent)}[{name}, {string.Join(", ", parameters)}]";
  }
}
