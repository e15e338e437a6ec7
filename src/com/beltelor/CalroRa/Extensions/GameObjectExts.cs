using UnityEngine;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class GameObjectExts {
    /// <summary>
    /// The component of that type on the object, added first if it is not there.
    /// </summary>
    public static A EnsureComponent<A>(this GameObject go) where A : Component =>
      go.GetComponent<A>() ?? go.AddComponent<A>();
  }
}
