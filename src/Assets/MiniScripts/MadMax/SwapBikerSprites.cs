using UnityEngine;

namespace Assets.MiniScripts.MadMax {
  /// <summary>
  /// The rider's body-part renderers, for scripts below it that swap their sprites.
  /// </summary>
  public class SwapBikerSprites : MonoBehaviour {
    public SpriteRenderer headSprite, bodySprite, upperArmSprite, upperLegSprite, lowerArmSprite, lowerLegSprite;
  }
}
