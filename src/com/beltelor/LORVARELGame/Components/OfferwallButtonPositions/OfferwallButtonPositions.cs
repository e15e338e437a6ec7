using UnityEngine;

namespace com.beltelor.LORVARELGame.Components.OfferwallButtonPositions {
  /// <summary>
  /// Where the main scene places an offerwall button, per screen.
  /// </summary>
  public class OfferwallButtonPositions : MonoBehaviour { }
}
