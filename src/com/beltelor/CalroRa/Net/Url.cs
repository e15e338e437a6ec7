using System;
using UnityEngine;

namespace com.beltelor.CalroRa.Net {
  /// <summary>An address as text; serializable, so the inspector can set it.</summary>
  [Serializable]
  public partial struct Url {
    [SerializeField] string _url;

    public Url(string url) { _url = url; }

    public string url => _url;

    public override string ToString() => _url;
  }
}
