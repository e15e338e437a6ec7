using UnityEngine;

namespace Assets.Code.Screens.Lottery {
  /// <summary>
  /// The box-buying screen's prefab, held by the currency module.
  /// </summary>
  public class BuyBoxScreen : MonoBehaviour {}
}
