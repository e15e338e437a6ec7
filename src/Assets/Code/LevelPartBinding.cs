using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// In a level's scene: the world part the level belongs to; the play screen looks it up.
  /// </summary>
  public class LevelPartBinding : MonoBehaviour {
    public WorldBindingLevelPart levelPart;
  }
}
