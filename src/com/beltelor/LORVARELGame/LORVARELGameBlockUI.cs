using UnityEngine;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// The "LORVARELGame BlockUI" resource: a canvas above the game's UI whose full-screen graphic
  /// takes every pointer event while it is active, with a spinner that shows when asked.
  /// </summary>
  public class LORVARELGameBlockUI : MonoBehaviour {
    public GameObject spinner;
  }
}
