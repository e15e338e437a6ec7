namespace com.beltelor.CalroRa.Net {
  public partial struct Url {
    /// <summary>The address with the path appended, one '/' between them.</summary>
    public static Url operator /(Url url, string path) =>
      new Url(url._url.TrimEnd('/') + "/" + path.TrimStart('/'));
  }

  public partial class QueryString {
    /// <summary>A query string of the pairs, in order.</summary>
    public static QueryString build(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> pairs) {
      var qs = new QueryString();
      foreach (var kv in pairs) qs.append(kv.Key, kv.Value);
      return qs;
    }
  }
}
