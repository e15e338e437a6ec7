using System;
using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// A span of time in whole milliseconds; serializable, so the inspector can set it.
  /// </summary>
  [Serializable]
  public partial struct Duration {
    [SerializeField] int _millis;

    public Duration(int millis) { _millis = millis; }

    public static Duration fromSeconds(float seconds) => new Duration(Mathf.RoundToInt(seconds * 1000));

    public int millis => _millis;
    public float seconds => _millis / 1000f;

    public override string ToString() => $"{_millis}ms";
  }
}
