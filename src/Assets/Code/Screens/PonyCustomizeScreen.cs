using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// The pony customisation screen's prefab, held by the pony game's data.
  /// </summary>
  public class PonyCustomizeScreen : MonoBehaviour {}
}
