using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace com.beltelor.CalroRa.Collection {
  public static class DictionaryExts {
    /// <summary>
    /// A read-only view of the dictionary.
    /// </summary>
    public static IReadOnlyDictionary<K, V> asReadOnly<K, V>(this IDictionary<K, V> dict) =>
      new ReadOnlyDictionary<K, V>(dict);
  }
}
