using System;
using System.Collections.Generic;

namespace com.beltelor.CalroRa.Functional {
  public static partial class F {
    public static KeyValuePair<K, V> kv<K, V>(K key, V value) => new KeyValuePair<K, V>(key, value);

    /// <summary>
    /// For the branch a match should never reach: throws, naming the type and the value.
    /// </summary>
    public static A matchErr<A>(string typeName, string value) =>
      throw new ArgumentOutOfRangeException(typeName, value, $"Unknown {typeName} value: {value}");
  }
}
