using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELGame.unity_serialization {
  /// <summary>
  /// A dictionary the inspector edits; concrete subclasses close its types.
  /// </summary>
  [Serializable]
  public class UDictionary<K, V> : Dictionary<K, V> { }
}
