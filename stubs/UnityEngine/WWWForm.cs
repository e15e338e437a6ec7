// Stand-in for UnityEngine.WWWForm: fields sent url-encoded
// (application/x-www-form-urlencoded), in the order they were added.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine {
  public class WWWForm {
    readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

    public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

    /// <summary>
    /// A new dictionary on each read, holding the content type.
    /// </summary>
    public Dictionary<string, string> headers =>
      new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

    public byte[] data => Encoding.UTF8.GetBytes(string.Join("&",
      fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
  }
}
