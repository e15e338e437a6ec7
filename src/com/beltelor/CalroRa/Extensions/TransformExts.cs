using UnityEngine;

namespace com.beltelor.CalroRa.Extensions {
  public static class TransformExts {
    /// <summary>
    /// Local position and rotation to zero, local scale to one.
    /// </summary>
    public static void resetLocalAll(this Transform t) {
      t.localPosition = Vector3.zero;
      t.localRotation = Quaternion.identity;
      t.localScale = Vector3.one;
    }
  }
}
