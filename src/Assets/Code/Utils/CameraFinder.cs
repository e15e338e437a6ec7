using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// The main camera, looked up once and kept while it lives.
  /// </summary>
  public static class CameraFinder {
    static Camera cached;
    public static Camera mainCamera => cached ? cached : cached = Camera.main;
    public static Vector3 mainCameraPos => mainCamera.transform.position;
  }
}
