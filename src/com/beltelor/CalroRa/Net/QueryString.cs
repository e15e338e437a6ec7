using System;
using System.Collections.Generic;
using System.Text;

namespace com.beltelor.CalroRa.Net {
  /// <summary>
  /// A URL query string built pair by pair, in order, keys and values escaped.
  /// </summary>
  public class QueryString {
    readonly StringBuilder sb = new StringBuilder();

    public void append(string key, string value) {
      if (sb.Length != 0) sb.Append('&');
      sb.Append(Uri.EscapeDataString(key)).Append('=').Append(Uri.EscapeDataString(value));
    }

    /// <summary>
    /// A query string of the pairs, in order.
    /// </summary>
    public static QueryString build(IEnumerable<KeyValuePair<string, string>> pairs) {
      var qs = new QueryString();
      foreach (var kv in pairs) qs.append(kv.Key, kv.Value);
      return qs;
    }

    /// <summary>
    /// The pairs so far, without the leading '?'.
    /// </summary>
    public string queryString => sb.ToString();
  }
}
