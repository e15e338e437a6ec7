using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// The world's level select screen prefab.
  /// </summary>
  public class LevelSelectScreen : MonoBehaviour { }
}
