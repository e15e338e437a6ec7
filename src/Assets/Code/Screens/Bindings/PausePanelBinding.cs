using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  /// <summary>
  /// The game's pause panel prefab.
  /// </summary>
  public class PausePanelBinding : MonoBehaviour { }
}
