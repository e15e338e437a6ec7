/*
 * Holds one Crunchy event: a type string plus readonly query and post parameter arrays. The
 * shorter constructors chain to the three-argument one and fill postParams with the shared empty
 * array. The dictionary form copies its entries into queryParams.
 */
using System.Collections.Immutable;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public struct CrunchyData {
    public readonly string type;
    /// <summary>
    /// These are url encoded.
    /// </summary>
    public readonly ImmutableArray<System.Collections.Generic.KeyValuePair<string, string>> queryParams;
    /// <summary>
    /// These are sent in the POST portion of the request.
    /// </summary>
    public readonly ImmutableArray<System.Collections.Generic.KeyValuePair<string, string>> postParams;

    /// <summary>
    /// Shared empty array for any event that has no parameters of one kind. It is immutable, so
    /// every event can hand out the same instance.
    /// </summary>
    public static readonly ImmutableArray<System.Collections.Generic.KeyValuePair<string, string>> emptyParams =
      ImmutableArray<System.Collections.Generic.KeyValuePair<string, string>>.Empty;

    /// <summary>
    /// Returns a fresh builder, so callers can collect pairs and then turn them into an array for
    /// the constructors.
    /// </summary>
    public static ImmutableArray<System.Collections.Generic.KeyValuePair<string, string>>.Builder newBuilder() =>
      ImmutableArray.CreateBuilder<System.Collections.Generic.KeyValuePair<string, string>>();

    public CrunchyData(
      string type, ImmutableArray<System.Collections.Generic.KeyValuePair<string, string>> queryParams,
      ImmutableArray<System.Collections.Generic.KeyValuePair<string, string>> postParams
    ) {
      this.type = type;
      this.queryParams = queryParams;
      this.postParams = postParams;
    }

    /// <summary>
    /// Entries are copied in the dictionary's enumeration order.
    /// </summary>
    public CrunchyData(string type, System.Collections.Generic.IDictionary<string, string> dict) : 
      this(type, ImmutableArray.CreateRange(dict)) {}

    public CrunchyData(
      string type, ImmutableArray<System.Collections.Generic.KeyValuePair<string, string>> queryParams
    ) : this(type, queryParams, emptyParams) {}
  }
}
