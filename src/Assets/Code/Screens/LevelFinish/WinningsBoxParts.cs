using UnityEngine;

namespace Assets.Code.Screens.LevelFinish {
  /// <summary>
  /// The button of the car won in the winnings box.
  /// </summary>
  public class CarButtonWon : MonoBehaviour { }
  /// <summary>
  /// The coins of the winnings box the player taps.
  /// </summary>
  public class CoinClicker : MonoBehaviour { }
  /// <summary>
  /// The popup offering free coins in the winnings box.
  /// </summary>
  public class FreeCoinsPopup : MonoBehaviour { }
}
