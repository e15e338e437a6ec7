using Assets.Code.Sounds;
using UnityEngine;

namespace Assets.Code.Screens.PlayScreen.Init {
  public partial class LevelInit {
    /// <summary>
    /// Sound effects fade with their distance from the camera, as continuous sounds do.
    /// </summary>
    [SerializeField] AnimationCurve soundEffectFalloff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
    [SerializeField] float soundEffectMaxDistance = 50;

    public float soundEffectVolume(Vector3 position) =>
      ContinuousSoundInfo.calculateVolume(position, soundEffectFalloff, soundEffectMaxDistance);
  }
}
