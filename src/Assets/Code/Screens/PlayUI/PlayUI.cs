using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  /// <summary>
  /// The world's in-play UI prefab.
  /// </summary>
  public class PlayUI : MonoBehaviour { }
}
