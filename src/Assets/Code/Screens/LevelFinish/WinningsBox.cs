/*
 * Groups inspector-assigned references for a reward box: pile texts, a car button, the closed box,
 * pop animation, particles, coin clicker and free-coins popup; it has no logic.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.LevelFinish {
  public class WinningsBox : MonoBehaviour {
    [NotNull] public Text leftPileText; 
    [NotNull] public Text rigthPileText;

    [NotNull] public CarButtonWon carButton;
    
    [NotNull] public GameObject boxClosed;
    [NotNull] public DOTweenAnimation boxPopAnimation;
    [NotNull] public ParticleSystem openingFlash;
    [NotNull] public ParticleSystem openingFlashBang;
    [NotNull] public ParticleSystem glitter;
    [NotNull] public CoinClicker coinsToClick;
    [NotNull] public FreeCoinsPopup freeCoinsPopup;

    /// <summary>
    /// A public int that defaults to zero, with no range check here.
    /// </summary>
    public int coinsToSpawn;
  }
}
