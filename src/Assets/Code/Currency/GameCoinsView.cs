using UnityEngine;

namespace Assets.Code.Currency {
  /// <summary>
  /// The coin counter's prefab, held by the currency module.
  /// </summary>
  public class GameCoinsView : MonoBehaviour {}
}
