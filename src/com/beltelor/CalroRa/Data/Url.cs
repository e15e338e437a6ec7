using System;
using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// An address as text; serializable, so the inspector can set it.
  /// </summary>
  [Serializable]
  public struct Url {
    [SerializeField] string _url;

    public Url(string url) { _url = url; }

    public string url => _url;

    /// <summary>
    /// The address with the path appended, one '/' between them.
    /// </summary>
    public static Url operator /(Url url, string path) =>
      new Url(url._url.TrimEnd('/') + "/" + path.TrimStart('/'));

    public override string ToString() => _url;

    public static explicit operator string(Url url) => url._url;
  }
}
