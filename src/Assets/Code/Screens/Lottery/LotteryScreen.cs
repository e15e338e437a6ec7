using UnityEngine;

namespace Assets.Code.Screens.Lottery {
  /// <summary>
  /// The lottery screen's prefab, held by the currency module.
  /// </summary>
  public class LotteryScreen : MonoBehaviour {}
}
