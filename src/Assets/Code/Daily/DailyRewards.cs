using UnityEngine;

namespace Assets.Code.Daily {
  /// <summary>
  /// The daily rewards' prefab, held by the currency module.
  /// </summary>
  public class DailyRewards : MonoBehaviour {}
}
