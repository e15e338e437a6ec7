using com.beltelor.LORVARELGame.Analytics;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Reports analytics when triggered; the analytics are the game's, set at init.
  /// </summary>
  public class AnalyticsOnTrigger : MonoBehaviour {
    public static LORVARELAnalytics analytics;
  }
}
