using UnityEngine;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class VectorExts {
    /// <summary>
    /// A new vector; the original keeps its x.
    /// </summary>
    public static Vector3 withX(this Vector3 v, float x) => new Vector3(x, v.y, v.z);
  }
}
