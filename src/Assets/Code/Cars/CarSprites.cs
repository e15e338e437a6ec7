using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>
  /// The look of a car: the sprites (and their sounds) under the car's physics.
  /// </summary>
  public class CarSprites : MonoBehaviour { }
}
