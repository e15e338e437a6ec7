using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  /// <summary>The game's dialog prefab.</summary>
  public class DialogBinding : MonoBehaviour { }
}
