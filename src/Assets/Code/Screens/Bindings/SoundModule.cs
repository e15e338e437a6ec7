using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  /// <summary>
  /// The optional voice-over sounds of a game's data.
  /// </summary>
  public class SoundModule : MonoBehaviour {}
}
