using Assets.Code.Models;
using Assets.Code.Screens.LevelFinish;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// The world's level finished screen prefab, with the place and winnings widgets.
  /// </summary>
  public class LevelFinishedScreenBase : MonoBehaviour {
    public WinningBoxRc winningBox;
    public WinningsBox winningsBox;

    /// <summary>
    /// Shows the place and its trophy (none past third), and the box of winnings.
    /// </summary>
    public void show(FinishPlace place) {
      winningBox.placeText.text = place.place.ToString();
      var trophy = winningBox.trophies.trophyByPlace(place);
      winningBox.placeTrophy.gameObject.SetActive(trophy.isSome);
      foreach (var t in trophy) winningBox.placeTrophy.sprite = t.trophySprite;
      winningsBox.gameObject.SetActive(true);
    }
  }
}
