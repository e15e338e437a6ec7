using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  /// <summary>
  /// The game's logo on the start screen, and where the play button goes beside it.
  /// </summary>
  public class LogoUIBinding : MonoBehaviour {
    [NotNull] public Image greedyGameLogo;
    public Vector3 playButtonOffset;
  }
}
