using UnityEngine;

namespace Assets.Code.Screens.Coins {
  /// <summary>
  /// The coin shop screen's prefab, held by the currency module.
  /// </summary>
  public class BuyCoinsScreen : MonoBehaviour {}
}
