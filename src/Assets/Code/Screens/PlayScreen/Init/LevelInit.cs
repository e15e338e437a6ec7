using UnityEngine;

namespace Assets.Code.Screens.PlayScreen.Init {
  /// <summary>
  /// Runs one level of the play screen.
  /// </summary>
  public partial class LevelInit : MonoBehaviour {
    /// <summary>
    /// When a trigger last gave the car a force.
    /// </summary>
    public float lastForceTime { get; private set; } = float.MinValue;

    public void gotForce() => lastForceTime = Time.time;
  }
}
