using UnityEngine;

namespace com.beltelor.LORVARELGame.Components.AdditionalButtonsPanel {
  /// <summary>
  /// The main scene's panel for buttons the framework adds beside the game's own.
  /// </summary>
  public class AdditionalButtonsPanel : MonoBehaviour { }
}
