using UnityEngine;

namespace Assets.Code.Screens.Lottery {
  /// <summary>
  /// The button that opens the lottery, held by the currency module.
  /// </summary>
  public class BuyBoxButton : MonoBehaviour {}
}
