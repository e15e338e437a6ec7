using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// The splash and smoke effects of the main scene, kept for whatever makes water splash.
  /// </summary>
  public static class WaterSplash {
    public static GameObject splashPrefab { get; private set; }
    public static GameObject smokePrefab { get; private set; }

    public static void init(GameObject splash, GameObject smoke) {
      splashPrefab = splash;
      smokePrefab = smoke;
    }
  }
}
